using System;

namespace Torvitec.BleApp.Core.Models
{
    /// <summary>
    /// App-wide state kept across logins: installation id, privacy and rating choices, counters.
    /// </summary>
    public class CommonData
    {
        public Guid AppInstallationId { get; set; }
        public string AppVersionString { get; set; }
        public bool IsPrivacyPolicyApproved { get; set; }
        public bool WasPrivacyPopupShown { get; set; }
        public bool IsAllowedToShowRating { get; set; } = true;
        public bool DontShowMissingLoginPopup { get; set; }
        public int ChannelExecutedCounter { get; set; }
        public bool NeedsAnalyticsUpdate { get; set; }
    }

    /// <summary>
    /// A purchase of key contingent, as recorded from the store.
    /// </summary>
    public class ContingentPurchase
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public ContingentPurchase(Guid id, string productId, string purchaseOrderId, string proof)
        {
            Id = id;
            ProductId = productId;
            PurchaseOrderId = purchaseOrderId;
            Proof = proof;
        }

        public Guid Id { get; }
        public string ProductId { get; }
        public string PurchaseOrderId { get; }
        public string Proof { get; }

        public override string ToString() => $"Purchase {Id} of {ProductId}";
    }
}
