/*
 * Three storage records, each pairing a static ForInstance that flattens a model into storable
 * columns with a ToInstance that rebuilds it. Contingent purchases copy their strings, purchase
 * items turn the transaction date into formatted text and their state enum into an int, and the
 * backup state encodes its optional remote timestamp as -1.
 */
namespace Torvitec.BleApp.Core.Models.Persistance
{
    using System;
    using System.Globalization;
    using Torvitec.App.Core.Models;

    using Plugin.InAppBilling;
    using SAL.DynamicStorage;

    /// <summary>
    /// Storage record of a key contingent purchase.
    /// </summary>
    public class PersistableContingentPurchase : IStorageObject
    {
        public static PersistableContingentPurchase ForInstance(ContingentPurchase purchase)
        {
            // The purchase's Proof is kept in the Token column and handed back as Proof by
            // ToInstance.
            return new PersistableContingentPurchase
            {
                RowID = purchase.Id,
                ProductId = purchase.ProductId,
                PurchaseOrderId = purchase.PurchaseOrderId,
                Token = purchase.Proof
            };
        }

        public ContingentPurchase ToInstance() => new ContingentPurchase(RowID, ProductId, PurchaseOrderId, Token);

        public Guid RowID { get; set; }
        public string ProductId { get; set; }
        public string PurchaseOrderId { get; set; }
        public string Token { get; set; }
    }

    /// <summary>
    /// Storage record of a store purchase and the state of its verification.
    /// </summary>
    public class PersistablePurchaseItem : IStorageObject
    {
        public static PersistablePurchaseItem ForInstance(PurchaseItem purchaseItem)
        {
            // The transaction date is converted to UTC and written as text in
            // PersistanceConfiguration.DateTimeFormat; State becomes the int value of its enum and
            // is cast back on reading.
            return new PersistablePurchaseItem
            {
                RowID = purchaseItem.Id,
                ProductSkuId = purchaseItem.ProductSkuId,
                SignatureData = purchaseItem.SignatureData,
                Signature = purchaseItem.Signature,
                TransactionDateTimeUTC = purchaseItem.LocalTransactionDate.ToUniversalTime().ToString(PersistanceConfiguration.DateTimeFormat, CultureInfo.CurrentCulture),
                PurchaseToken = purchaseItem.Token,
                PurchaseOrderId = purchaseItem.PurchaseOrderId,
                Payload = purchaseItem.Payload,
                TransactionId = purchaseItem.TransactionId,
                PurchaseState = (int)purchaseItem.State,
                Platform = purchaseItem.Platform
            };
        }

        /// <summary>
        /// ParseExact accepts any of the formats in PersistanceConfiguration.DateTimeFormats and
        /// throws FormatException when the stored text matches none of them; with
        /// DateTimeStyles.None the parsed value has an unspecified kind.
        /// </summary>
        public PurchaseItem ToInstance()
        {
            // The stored item's constructor, which takes the purchase item service its retry uses.
            return new PurchaseItem(RowID, Platform)
            {
                ProductSkuId = ProductSkuId, SignatureData = SignatureData, Signature = Signature,
                LocalTransactionDate = DateTime.ParseExact(TransactionDateTimeUTC, PersistanceConfiguration.DateTimeFormats, CultureInfo.CurrentCulture, DateTimeStyles.None),
                Token = PurchaseToken, PurchaseOrderId = PurchaseOrderId, Payload = Payload, TransactionId = TransactionId,
                State = (Plugin.InAppBilling.PurchaseState)PurchaseState,
            };
        }

        public Guid RowID { get; set; }
        public string ProductSkuId { get; set; }
        public string SignatureData { get; set; }
        public string Signature { get; set; }
        public string TransactionDateTimeUTC { get; set; }
        public string PurchaseToken { get; set; }
        public string PurchaseOrderId { get; set; }
        public string Payload { get; set; }
        public string TransactionId { get; set; }
        public int PurchaseState { get; set; }
        public string Platform { get; set; }
    }

    /// <summary>
    /// Storage record of the local backup state.
    /// </summary>
    public class PersistableBackupState : IStorageObject
    {
        public static PersistableBackupState ForInstance(ILocalBackupState state)
        {
            // A missing remote timestamp is stored as -1, since the int column cannot hold null.
            return new PersistableBackupState
            {
                RowID = state.Id,
                RemoteTimestamp = state.RemoteTimestamp ?? -1,
                BackupRequested = state.BackupRequested ? 1 : 0
            };
        }

        public ILocalBackupState ToInstance()
        {
            // Any negative stored value becomes null again: -1, written for null, gives null,
            // while 0 or a server timestamp such as 1000 comes back unchanged.
            return new LocalBackupState(RowID, RemoteTimestamp < 0 ? null : RemoteTimestamp)
            {
                BackupRequested = BackupRequested != 0
            };
        }

        public Guid RowID { get; set; }
        /// <summary>
        /// Seconds as the server reports them; -1 stands for none.
        /// </summary>
        public int RemoteTimestamp { get; set; }
        public int BackupRequested { get; set; }
    }
}
