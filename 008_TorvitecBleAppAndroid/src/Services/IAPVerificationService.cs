/*
 * Google Play receipt check for the shared in-app purchase verification flow. DoVerify reads the
 * product id, developer payload and purchase token out of the signed purchase JSON. It sends them
 * to the backend verification API with the platform "google". A purchase counts as verified only
 * when the returned status is exactly "valid".
 */
using Torvitec.App.Core.Services;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Models.ApiRequests;
using Torvitec.BleApp.Core.Models.ApiResponses;
using Torvitec.BleApp.Core.Models.Persistance;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.WebApi;
using Microsoft.Extensions.Logging;
using MvvmCross.Plugin.Messenger;
using SAL.DynamicStorage;
using System;
using System.Text.Json;
using System.Threading.Tasks;

namespace Torvitec.BleApp.Android.Services
{

    public class IAPVerificationService : BaseInAppPurchaseVertificationService
    {    
        const string verificationValid = "valid";

        const string jsonKeyProductId = "productId";
        const string jsonKeyPurchaseToken = "purchaseToken";
        const string jsonKeyDeveloperPayload = "developerPayload";

        public IAPVerificationService(IApiProviderService apiProvider, IApplicationConfiguration applicationConfiguration, ILogger logger, IDynamicStorageManager<PersistablePurchaseItem> purchaseStorage, IPurchasesService purchaseService, IMvxMessenger messageBus, IEssentialsDeviceInfoService deviceInfo) : base(apiProvider, applicationConfiguration, logger, purchaseStorage, purchaseService, messageBus, deviceInfo)
        {


        }

        protected override async Task<bool> DoVerify(string signedData, string signature, string productId, string transactionId)
        {
            // With verification switched off in configuration, the purchase is reported as
            // unverified.
            if (_applicationConfiguration.InAppVerificationActive)
            {

                try
                {
                    var api = _apiProvider.GetInAppPurchaseVerificationApi();

                    // Missing or unparsable fields come back as empty strings and are still sent.
                    var _productId = ParseFromJsonForKey(signedData, jsonKeyProductId);
                    var _tokenId = ParseFromJsonForKey(signedData, jsonKeyDeveloperPayload);
                    var _token = ParseFromJsonForKey(signedData, jsonKeyPurchaseToken);

                    var request = new VerifyReceiptRequest() { ProductId = _productId, DeveloperPayload = _tokenId, Token = _token };

                    VerifyReceiptResponse response = await api.VerifyReceipt(request, "google");

                    // An ordinal comparison, so any other casing fails; a null status throws and
                    // ends in the catch, which also gives false.
                    return response.Status.Equals(verificationValid);

                }
                catch (Exception ex)
                {
                    _logger.LogError($"Verification API call failed: {ex}");                   
                }
            }

            return false;
        }


        /// <summary>
        /// Parses the whole document on each call, so DoVerify parses the same text three times.
        /// </summary>
        static string ParseFromJsonForKey(string signedData, string parseKey){

            try
            {
                JsonDocument doc = JsonDocument.Parse(signedData);
                JsonElement root = doc.RootElement;

                JsonElement productId = root.GetProperty(parseKey);

                // A string value comes back without its quotes, and a number as its digits.
                return productId.ToString();
            }
            catch
            {
                // Any failure, such as invalid JSON, a non-object root or a missing key, yields an
                // empty string.
                return string.Empty;
            }
        }

    }

}
