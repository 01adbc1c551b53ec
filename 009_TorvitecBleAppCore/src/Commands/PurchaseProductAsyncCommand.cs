/*
 * Buys an in-app product, either real or simulated depending on configuration, then records the
 * purchase with the purchases service as a PurchaseItem tagged with the device platform. The
 * private purchase step stores its result in Purchase and turns a null, failed or canceled
 * purchase into an InAppBillingPurchaseException. ExecuteAsyncCore treats only the AlreadyOwned
 * error as recoverable and starts a reconsume of purchases instead. Every other purchase error
 * propagates to the caller, including the errors raised here for failed or canceled purchases.
 */
using System;
using System.Threading.Tasks;
using Torvitec.App.Core.Calendar;
using Torvitec.App.Core.Commands;
using Torvitec.App.Core.Services;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Extensions;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using Plugin.InAppBilling;

namespace Torvitec.BleApp.Core.Commands
{
    public class PurchaseProductAsyncCommand : AsyncCommand<InAppBillingProduct>
    {

        public InAppBillingPurchase Purchase { get; private set; }

        public string Payload { get; set; } = typeof(PurchaseProductAsyncCommand).Name;

        private readonly IPurchasesService _purchasesService;
        private readonly IApplicationConfiguration _applicationConfiguration;
        private readonly IKeyContingentService _keyContingentService;
        private readonly IInAppBilling _inAppBilling;
        private readonly IInAppBillingVerifyPurchase _verificationService;
        private readonly IEssentialsDeviceInfoService _deviceInfo;

        #region Constructors

        public PurchaseProductAsyncCommand(
            IPurchasesService purchasesService,
            IApplicationConfiguration applicationConfiguration,
            IKeyContingentService keyContingentService,
            IInAppBilling inAppBilling,
            IInAppBillingVerifyPurchase verificationService,
            IEssentialsDeviceInfoService deviceInfo)
        {
            Guard.NotNull(purchasesService, nameof(purchasesService));
            Guard.NotNull(applicationConfiguration, nameof(applicationConfiguration));
            Guard.NotNull(keyContingentService, nameof(keyContingentService));
            Guard.NotNull(inAppBilling, nameof(inAppBilling));
            Guard.NotNull(verificationService, nameof(verificationService));
            Guard.NotNull(deviceInfo, nameof(deviceInfo));

            _purchasesService = purchasesService;
            _applicationConfiguration = applicationConfiguration;
            _keyContingentService = keyContingentService;
            _inAppBilling = inAppBilling;
            _verificationService = verificationService;
            _deviceInfo = deviceInfo;
        }

        #endregion

        protected override async Task ExecuteAsyncCore(InAppBillingProduct parameter)
        {
            Guard.NotNull(parameter, nameof(parameter));

            try
            {
                // Reaching the next statement means the purchase is non-null and is neither Failed
                // nor Canceled.
                InAppBillingPurchase purchase = await PurchaseProductAsync(parameter).ConfigureAwait(false);

                await _purchasesService.AddToKeyContingent(
                    new PurchaseItem(purchase, _deviceInfo.Platform.ToString()))
                        .ConfigureAwait(false);
            }
            catch (InAppBillingPurchaseException e)
            {
                if (e.PurchaseError == PurchaseError.AlreadyOwned)
                {
                    // The task is not awaited and is passed to InterceptFailures, so the command
                    // finishes right away without waiting for the reconsume.
                    _purchasesService.ReconsumePurchablesAsync()
                                     .InterceptFailures();
                }
                else
                {
                    // A bare rethrow keeps the original stack trace of the billing exception.
                    throw;
                }
            }
        }

        private async Task<InAppBillingPurchase> PurchaseProductAsync(InAppBillingProduct parameter)
        {
            // The simulation builds a purchase locally with fresh random ids, the normalized
            // product id and the current time, then waits one second instead of calling the store.
            if (_applicationConfiguration.SimulateInAppBilling)
            {
                Purchase = new InAppBillingPurchase
                {
                    Id = Guid.NewGuid().ToString(),
                    ProductId = _keyContingentService.NormalizeProductId(parameter.ProductId),
                    PurchaseToken = Guid.NewGuid().ToString(),
                    TransactionDateUtc = DateTimeReference.Now.UtcDateTime
                };
                await Task.Delay(1000)
                          .ConfigureAwait(false);
            }
            else
            {
                InAppBillingPurchase inAppBillingPurchase =
                    await _inAppBilling.PurchaseAsync(parameter.ProductId, ItemType.InAppPurchase, _verificationService)
                                   .ConfigureAwait(false);

                // Purchase is assigned even when the result later proves failed or canceled, so it
                // holds the last attempt and not only successful ones.
                Purchase = inAppBillingPurchase;
            }

            // Null is checked first so the state checks below never dereference a missing
            // purchase. For example, a Canceled result becomes UserCancelled, which
            // ExecuteAsyncCore rethrows.
            if (Purchase == null || Purchase.State == PurchaseState.Failed)
            {
                throw new InAppBillingPurchaseException(PurchaseError.ProductRequestFailed);
            }
            else if (Purchase.State == PurchaseState.Canceled)
            {
                throw new InAppBillingPurchaseException(PurchaseError.UserCancelled);
            }
            else
            {
                return Purchase;
            }
        }
    }
}
