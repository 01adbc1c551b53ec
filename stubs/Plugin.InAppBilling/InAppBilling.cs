// Stand-in for Plugin.InAppBilling (CrossInAppBilling): a billing service that answers unpaid. Its
// store holds no products and no purchases; a purchase attempt is cancelled. Only a test's own call
// to AddPurchase puts a purchase in, and that one still goes through the app's verification.
namespace Plugin.InAppBilling
{
    public enum ItemType { InAppPurchase }

    public enum PurchaseState { Purchased, Canceled, Failed, FailedToConsume, Invalid, Validated }

    public enum ConsumptionState { NoYetConsumed }

    public enum PurchaseError
    {
        ServiceUnavailable, ProductRequestFailed, UserCancelled, AlreadyOwned,
        PurchaseInvalid, PaymentPendingError, InvalidOfferId, MissingOfferId
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error, string message = null)
            : base(message ?? error.ToString()) => PurchaseError = error;

        public PurchaseError PurchaseError { get; }
    }

    public class InAppBillingProduct
    {
        public string ProductId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string LocalizedPrice { get; set; }
        public long MicrosPrice { get; set; }
    }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
        public string Payload { get; set; }
        public DateTime TransactionDateUtc { get; set; }
        public bool AutoRenewing { get; set; }
        public PurchaseState State { get; set; }
        public ConsumptionState ConsumptionState { get; set; }
    }

    public interface IInAppBillingVerifyPurchase
    {
        Task<bool> VerifyPurchase(InAppBillingPurchase purchase, string signedData, string signature, string productId = null, string transactionId = null);
        Task SavePurchaseDataAsync(InAppBillingPurchase purchase, string signedData, string signature, string productId = null, string transactionId = null);
        Task<List<Task>> VerifyPurchasesAsync();
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync(bool enablePendingPurchases = true);
        Task DisconnectAsync();
        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase);
        Task<bool> ConsumePurchaseAsync(string productId, string purchaseToken);
        Task ReconsumeNotAcknowledgedPurchases();
        Task AddOutOfBandPurchasesAsync(IInAppBillingVerifyPurchase verifyPurchase);
    }

    public static class CrossInAppBilling
    {
        public static IInAppBilling Current { get; } = new InAppBillingImplementation();
    }

    public class InAppBillingImplementation : IInAppBilling
    {
        private readonly List<(InAppBillingPurchase Purchase, string SignedData, string Signature)> _purchases = new();

        /// <summary>For tests only: puts a purchase into the store, as if bought outside the app.</summary>
        public void AddPurchase(InAppBillingPurchase purchase, string signedData = null, string signature = null)
        {
            lock (_purchases) _purchases.Add((purchase, signedData, signature));
        }

        /// <summary>
        /// Always answers connected; the real plugin returns false when the store's billing service
        /// cannot be reached.
        /// </summary>
        public Task<bool> ConnectAsync(bool enablePendingPurchases = true) => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds) =>
            Task.FromResult(Enumerable.Empty<InAppBillingProduct>());

        public async Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase)
        {
            var held = Held().FirstOrDefault(p => p.Purchase.ProductId == productId);
            if (held.Purchase == null)
                throw new InAppBillingPurchaseException(PurchaseError.UserCancelled);
            if (verifyPurchase != null && !await verifyPurchase.VerifyPurchase(held.Purchase, held.SignedData, held.Signature, productId, held.Purchase.Id).ConfigureAwait(false))
                throw new InAppBillingPurchaseException(PurchaseError.PurchaseInvalid);
            return held.Purchase;
        }

        /// <summary>
        /// Consuming only drops matching held purchases here and answers whether any was dropped;
        /// the real plugin asks the store to consume the purchase.
        /// </summary>
        public Task<bool> ConsumePurchaseAsync(string productId, string purchaseToken)
        {
            lock (_purchases)
                return Task.FromResult(_purchases.RemoveAll(p => p.Purchase.ProductId == productId && p.Purchase.PurchaseToken == purchaseToken) > 0);
        }

        // No purchase waits for acknowledgement in this store.
        public Task ReconsumeNotAcknowledgedPurchases() => Task.CompletedTask;

        public async Task AddOutOfBandPurchasesAsync(IInAppBillingVerifyPurchase verifyPurchase)
        {
            foreach (var held in Held())
                await verifyPurchase.SavePurchaseDataAsync(held.Purchase, held.SignedData, held.Signature, held.Purchase.ProductId, held.Purchase.Id).ConfigureAwait(false);
        }

        private List<(InAppBillingPurchase Purchase, string SignedData, string Signature)> Held()
        {
            lock (_purchases) return _purchases.ToList();
        }
    }
}
