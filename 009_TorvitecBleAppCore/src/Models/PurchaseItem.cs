/*
 * Records one in-app purchase in a JSON-serializable form and ties it to IPurchaseItemService for
 * revalidation. The JsonConstructor assigns only the serialized properties. The other three
 * constructors also resolve IPurchaseItemService from the MvvmCross IoC container and fail through
 * Guard if it resolves to null. Id comes from GenerateRowId over order id and SKU, so rebuilding
 * the same purchase yields the same Guid; the (Guid, platform) constructor takes the id directly
 * instead. ToInAppBillingPurchase maps the record back to the plugin type, turning the local date
 * into UTC.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;
using MvvmCross;
using Plugin.InAppBilling;

namespace Torvitec.BleApp.Core.Models
{
    public class PurchaseItem
    {
        /// <summary>
        /// Assigned by the three non-JSON constructors and used by TryPurchaseItemValidationAsync.
        /// </summary>
        private readonly IPurchaseItemService _purchaseItemService;

        private PurchaseState _state;

        [JsonPropertyName("id")]
        public Guid Id { get; private set; }

        [JsonPropertyName("productSkuId")]
        public string ProductSkuId { get; set; }

        [JsonPropertyName("signatureData")]
        public string SignatureData { get; set; }

        [JsonPropertyName("signature")]
        public string Signature { get; set; }

        [JsonPropertyName("localTransactionDate")]
        public DateTime LocalTransactionDate { get; set; }

        [JsonPropertyName("token")]
        public string Token { get; set; }

        [JsonPropertyName("purchaseOrderId")]
        public string PurchaseOrderId { get; set; }

        [JsonPropertyName("payload")]
        public string Payload { get; set; }

        [JsonPropertyName("transactionId")]
        public string TransactionId { get; set; }

        [JsonPropertyName("platform")]
        public string Platform { get; set; }

        [JsonPropertyName("state")]
        public PurchaseState State
        {
            get { return _state; }
            set
            {
                _state = value;
            }
        }

        /// <summary>
        /// System.Text.Json binds these parameters to the properties by name, ignoring case, so
        /// renaming one side without the other breaks deserialization.
        /// </summary>
        [JsonConstructor]
        public PurchaseItem(Guid id, string productSkuId, string signatureData, string signature,
            DateTime localTransactionDate, string token, string purchaseOrderId,
            string payload, string transactionId, PurchaseState state, string platform)
        {
            Id = id;
            ProductSkuId = productSkuId;
            SignatureData = signatureData;
            Signature = signature;
            LocalTransactionDate = localTransactionDate;
            Token = token;
            PurchaseOrderId = purchaseOrderId;
            Payload = payload;
            TransactionId = transactionId;
            State = state;
            Platform = platform;
        }

        public PurchaseItem(string purchaseOrderId, string orderSkuId, DateTime localTransactionDate, string platform)
        {
            Guard.NotNullOrWhiteSpace(purchaseOrderId, nameof(purchaseOrderId), "Value cannot be a whitespace string");
            Guard.NotNullOrWhiteSpace(orderSkuId, nameof(orderSkuId), "Value cannot be a whitespace string");
            Guard.NotNull(localTransactionDate, nameof(localTransactionDate));

            // Resolving here ties construction to a registered IPurchaseItemService in the
            // MvvmCross container.
            var purchaseItemService = Mvx.IoCProvider.Resolve<IPurchaseItemService>();
            Guard.NotNull(purchaseItemService, nameof(purchaseItemService));
            _purchaseItemService = purchaseItemService;

            // The same order id and SKU always produce the same Id, so a re-created record maps to
            // the same row.
            this.Id = GenerateRowId(purchaseOrderId, orderSkuId);
            this.PurchaseOrderId = purchaseOrderId;
            this.ProductSkuId = orderSkuId;
            this.LocalTransactionDate = localTransactionDate;
            this.Platform = platform;
        }

        public PurchaseItem(Guid id, string platform)
        {
            // Guid.Empty is rejected, so every Id set through this constructor is non-empty.
            Guard.That(id != Guid.Empty, nameof(id));

            this.Id = id;

            var purchaseItemService = Mvx.IoCProvider.Resolve<IPurchaseItemService>();
            Guard.NotNull(purchaseItemService, nameof(purchaseItemService));
            _purchaseItemService = purchaseItemService;

            this.Platform = platform;
        }

        /// <summary>
        /// State is not assigned here and keeps the default PurchaseState value; Signature,
        /// SignatureData and TransactionId stay null.
        /// </summary>
        public PurchaseItem(InAppBillingPurchase inAppBillingPurchase, string platform)
        {
            Guard.NotNull(inAppBillingPurchase, nameof(inAppBillingPurchase));

            var purchaseItemService = Mvx.IoCProvider.Resolve<IPurchaseItemService>();
            Guard.NotNull(purchaseItemService, nameof(purchaseItemService));
            _purchaseItemService = purchaseItemService;

            this.Id = GenerateRowId(inAppBillingPurchase.Id, inAppBillingPurchase.ProductId);
            this.PurchaseOrderId = inAppBillingPurchase.Id;
            this.ProductSkuId = inAppBillingPurchase.ProductId;
            // The plugin's UTC date is stored as local time; ToInAppBillingPurchase converts it
            // back with ToUniversalTime.
            this.LocalTransactionDate = inAppBillingPurchase.TransactionDateUtc.ToLocalTime();
            this.Token = inAppBillingPurchase.PurchaseToken;
            this.Payload = inAppBillingPurchase.Payload;
            this.Platform = platform;
        }

        /// <summary>
        /// Concatenates the two strings without a separator and hashes them with MD5 into a Guid.
        /// Because there is no separator, order "ab" with SKU "c" gives the same id as order "a"
        /// with SKU "bc". Encoding.ASCII replaces non-ASCII characters with '?', so strings that
        /// differ only in those characters also collide.
        /// </summary>
        public Guid GenerateRowId(string purchaseOrderId, string orderSkuId)
        {
            var ipAddressString = purchaseOrderId + orderSkuId;

            // C# concatenation treats null as empty, so two nulls or two empty strings land here
            // and get a random, non-reproducible Guid.
            if (ipAddressString.Length == 0)
            {
                return Guid.NewGuid();
            }

            MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider();
            byte[] bytes = Encoding.ASCII.GetBytes(ipAddressString);

            byte[] hash;

            using (var stream = new System.IO.MemoryStream())
            using (var writer = new System.IO.BinaryWriter(stream))
            {
                // BinaryWriter.Write(byte[]) writes the raw bytes with no length prefix, so the
                // hashed array equals the ASCII bytes.
                writer.Write(bytes);
                hash = provider.ComputeHash(stream.ToArray());
            }

            // MD5 produces 16 bytes, the exact length the Guid(byte[]) constructor requires.
            return new Guid(hash);
        }

        public async Task TryPurchaseItemValidationAsync()
        {
            // The state returned by the service replaces the current State.
            State = await _purchaseItemService.RetryPurchaseItemValidationAsync(this);
        }

        /// <summary>
        /// The date is converted to UTC, AutoRenewing is fixed to false, and the consumption state
        /// is fixed to the plugin's not-yet-consumed value, regardless of what was recorded.
        /// </summary>
        public InAppBillingPurchase ToInAppBillingPurchase()
        {
            return new InAppBillingPurchase
            {
                AutoRenewing = false,
                ConsumptionState = ConsumptionState.NoYetConsumed,
                Id = PurchaseOrderId,
                ProductId = ProductSkuId,
                PurchaseToken = Token,
                Payload = Payload,
                State = State,
                TransactionDateUtc = LocalTransactionDate.ToUniversalTime(),
            };
        }
    }
}
