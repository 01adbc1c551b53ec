using Torvitec.App.Core.InAppMessage;

namespace Torvitec.BleApp.Core.WebApi
{
    /// <summary>
    /// Hands out the Refit clients of the backend, each on a new HttpClient.
    /// </summary>
    public interface IApiProviderService
    {
        IAuthenticationApi GetAuthenticationApi();

        IKeyExchangeApi GetKeyExchangeApi();

        IInAppPurchaseVerificationApi GetInAppPurchaseVerificationApi();

        IBackupApi GetBackupApi();

        IInAppMessageApi GetInAppMessageApi();
    }
}
