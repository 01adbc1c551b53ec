/*
 * Payload for one purchase, sent in lists as a batch of "PurchaseItem" events; TransactionDate is
 * a raw long.
 */
namespace AmplitudeLibrary.Api.App
{
    public class PurchaseItemsEventProperties : EventProperties
    {
        public string ProductSkuId { get; set; }
        public string PurchaseState { get; set; }
        public long TransactionDate { get; set; }
        public string Platform { get; set; }

        public PurchaseItemsEventProperties()
        {
        }
    }
}
