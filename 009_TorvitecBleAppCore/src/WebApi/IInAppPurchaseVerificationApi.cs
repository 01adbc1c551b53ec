using System.Threading.Tasks;
using Torvitec.BleApp.Core.Models.ApiRequests;
using Torvitec.BleApp.Core.Models.ApiResponses;
using Refit;

namespace Torvitec.BleApp.Core.WebApi
{
    /// <summary>
    /// Server-side check of a store receipt; platform is "google" or "apple".
    /// </summary>
    [Headers("Content-Type: application/json")]
    public interface IInAppPurchaseVerificationApi
    {
        [Post("/verifyReceipt/{platform}")]
        Task<VerifyReceiptResponse> VerifyReceipt([Body] VerifyReceiptRequest request, string platform);
    }
}
