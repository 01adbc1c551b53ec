using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross.Localization;
using Plugin.InAppBilling;
using SAL.BlueConnect.API;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Keys;
using SAL.DynamicStorage;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.Calendar;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Input;
using Torvitec.App.Core.Services;
using Torvitec.BleApp.Core.Commands;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Localization;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Persistance;
using Torvitec.BleApp.Core.WebApi;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Services
{
    /// <inheritdoc cref="IKeyContingentService"/>
    public class KeyContingentService : IKeyContingentService, IProductIdNormalizing, IBackgroundExecutable, IDisposable
    {
        private readonly IApplicationConfiguration _applicationConfiguration;
        private readonly IPurchasesService _purchasesService;
        private readonly IDeviceExplorer _deviceExplorer;
        private readonly IApiProviderService _apiProvider;
        private readonly ILogger _logger;
        private readonly IInAppBilling _inAppBilling;
        private readonly IDynamicStorageManager<PersistableSharedKeyInformation> _dynamicStorageManager;
        private readonly IMvxLanguageBinder _languageBinder;
        private readonly ILanguageInfo _languageInfo;

        private IDisposable? _backgroundOperationRegistration;

        private DateTime ValidityReferenceDateTime => DateTimeReference.Now.LocalDateTime;

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyContingentService"/> class.
        /// </summary>
        public KeyContingentService(IApplicationConfiguration applicationConfiguration, IPurchasesService purchasesService,
            IDeviceExplorerProvider deviceExplorerProvider, IBackgroundOperationService backgroundOperationService, IApiProviderService apiProvider,
            ILogger logger, IInAppBilling inAppBilling, IDynamicStorageManager<PersistableSharedKeyInformation> dynamicStorageManager,
            IMvxLanguageBinder languageBinder, ILanguageInfo languageInfo)
        {
            Guard.NotNull(applicationConfiguration, nameof(applicationConfiguration));
            Guard.NotNull(purchasesService, nameof(purchasesService));
            Guard.NotNull(deviceExplorerProvider, nameof(deviceExplorerProvider));
            Guard.NotNull(backgroundOperationService, nameof(backgroundOperationService));
            Guard.NotNull(apiProvider, nameof(apiProvider));
            Guard.NotNull(logger, nameof(logger));
            Guard.NotNull(inAppBilling, nameof(inAppBilling));
            Guard.NotNull(dynamicStorageManager, nameof(dynamicStorageManager));
            Guard.NotNull(languageBinder, nameof(languageBinder));
            Guard.NotNull(languageInfo, nameof(languageInfo));

            _applicationConfiguration = applicationConfiguration;
            _purchasesService = purchasesService;
            _deviceExplorer = deviceExplorerProvider.DeviceExplorer;
            _apiProvider = apiProvider;
            _logger = logger;
            _inAppBilling = inAppBilling;
            _dynamicStorageManager = dynamicStorageManager;
            _languageBinder = languageBinder;
            _languageInfo = languageInfo;

            _backgroundOperationRegistration = backgroundOperationService.RegisterOperator(this);
        }

        /// <inheritdoc/>
        public async Task<KeyContingentSummary> AssembleKeyContingentSummaryAsync()
        {
            IKeyChain keyChain = _deviceExplorer.KeyChain;

            // NOTE: We need to update the states of the share tokens before we can determine whether a key is impacting the total contingent.
            // This is because a key that was shared but not retrieved yet is "unconfirmed" by default and would not contribute
            // to the total contingent - however when the other user already retrieved the key we need to know about it and count the key as impacting.
            PersistableSharedKeyInformation[] keyInfos;

            // A failed refresh is only logged. The summary is then built from the stored states,
            // which may be out of date.
            try
            {
                // ATTENTION: If we could not load them from remote we cannot check if a key was already retrieved.
                await UpdateShareTokenStatesFromRemote().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.LogWarning("Failed to update share token states from remote to assemble key contingent summary: {0}", ex.FullMessage());
            }

            uint totalContingent = await SumPurchasedContingentAsync().ConfigureAwait(false);

            // Again: We need to update the states of the share tokens before we determine whether a key is impacting the total contingent; see above.
            // We need to do this after we accumulate the total remaining contingent because UpdateShareTokenStatesFromRemote() may have
            // updated the state of a key that was not impacting the total contingent before.

            // Now we can determine the keys that are impacting the total contingent.
            var impactingKeys = new List<SharedKeyInformation>();
            var notImpactingKeys = new List<SharedKeyInformation>();

            // Storage is read after the refresh so that the states it persisted are the ones
            // counted.
            keyInfos = await _dynamicStorageManager.GetAsync().ConfigureAwait(false);

            try
            {
                // Each stored entry ends up in at most one of the two lists.
                foreach (PersistableSharedKeyInformation persistable in keyInfos)
                {
                    SharedKeyInformation info = persistable.ToInstance();

                    // Filter out keys that never affected contingent
                    if (!info.IsAffectingContingent())
                    {
                        notImpactingKeys.Add(info);
                        continue;
                    }

                    // Ensure the key that was shared still exists…
                    AuthenticationKey key = keyChain.KeyById(info.KeyId, info.DeviceId);
                    // A shared key that is no longer in the key chain frees its contingent,
                    // whatever its sharing state says.
                    if (key is null || key == AuthenticationKey.Empty)
                    {
                        notImpactingKeys.Add(info);
                        continue;
                    }

                    // Check if the shared key is impacting the total contingent
                    IKeyCollection keyCollection = new KeyCollection(_languageBinder, new[] { key });
                    if (keyCollection.IsAffectingContingent(key))
                    {
                        impactingKeys.Add(info);
                        // checked makes a decrement below zero throw, which ends the loop and
                        // leaves the total at 0. Example: 2 purchased, 3 impacting keys → 1, 0,
                        // then the third throws; the third key is already in impactingKeys and the
                        // total stays 0.
                        totalContingent = checked(totalContingent - 1);
                    }
                    else
                    {
                        notImpactingKeys.Add(info);
                    }
                }
            }
            catch (OverflowException)
            {
                // NOTE: The collective choice is to substract 1 for each key shared, hence a minimum of 0
                // We should assume this value NOT to change in the future.
            }

            return new KeyContingentSummary(totalContingent, impactingKeys, notImpactingKeys);
        }

        /// <inheritdoc/>
        public async Task<uint> CalculateTotalContingentAsync()
        {
            KeyContingentSummary summary = await AssembleKeyContingentSummaryAsync().ConfigureAwait(false);
            return summary.TotalRemainingContingent;
        }

        /// <inheritdoc/>
        public async Task<bool> IsContingentAvailableToShareKeyAsync(AuthenticationKey key)
        {
            // One-time keys never need contingent unless they are also root access keys. This path
            // skips the remote refresh and the purchase query.
            if (key is OneTimeKey && key is not RootAccessKey)
            {
                return true;
            }

            // Any remaining contingent above zero allows sharing. Each call runs a full refresh,
            // purchase query and key check.
            return await CalculateTotalContingentAsync().ConfigureAwait(false) != 0;
        }

        /// <inheritdoc/>
        public string NormalizeProductId(string id)
        {
            return _purchasesService.NormalizeProductId(id);
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync()
        {
            IEnumerable<InAppBillingProduct>? products = null;

            if (await _inAppBilling.ConnectAsync(true).ConfigureAwait(false))
            {
                // NOTE: We ignore this exceptions for just reading the product items.
                // The true business will be done and handled during purchase.
                try
                {
                    // IDs are normalized the same way as in SumPurchasedContingentAsync, so store
                    // products and configured products match.
                    IEnumerable<string> normalizedProductIds = _applicationConfiguration.InAppBillingProducts
                        .Select(product => NormalizeProductId(product.ProductId));

                    products = await _inAppBilling.GetProductInfoAsync(ItemType.InAppPurchase, normalizedProductIds.ToArray())
                        .ConfigureAwait(false);
                }
                catch (Exception)
                {
                }

            }
            else if (SimulateInAppBilling)
            {
                // NOTE: Let the caller wait some time until the connect to the map service fails to call the provide callback method when we simulate an error.
                await Task.Delay(1000).ConfigureAwait(false);
            }
            else
            {
                // This is the only path that fails towards the caller: the store is unreachable
                // and simulation is off.
                throw new InAppBillingPurchaseException(PurchaseError.ServiceUnavailable);
            }

            // NOTE: In case we couldn't receive any products don't throw an exception.
            // Instead the caller will continue handling this situation by given an empty product set or an additional simulated one.
            if (products == null)
            {
                // Reached when the store query threw or returned null, and on the simulation path.
                products = new List<InAppBillingProduct>();
            }

            // Configured products are added whenever simulation is on, even after a successful
            // store connect.
            if (SimulateInAppBilling)
            {
                products = products.Union(_applicationConfiguration.InAppBillingProducts
                    .Select(p => p.ToInAppBillingProduct()));
            }

            return products;
        }

        /// <inheritdoc/>
        public Task PurchaseProductAsync(InAppBillingProduct product)
        {
            return CommandFactory.Default.Create<PurchaseProductAsyncCommand>().ExecuteAsync(product);
        }

        /// <summary>
        /// NOTE: Since this method is intended to be executed by the IoC <see cref="IBackgroundExecutable"/> extension,
        /// it must be idempotent, i.e. it must be able to be executed multiple times without causing side effects over lifetime.
        /// </summary>
        /// <inheritdoc/>
        public async Task ExecuteInBackgroundAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                // Only Registered tokens reach the server, so repeated runs don't change tokens
                // that are already final.
                await UpdateShareTokenStatesFromRemote(cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Errors are logged rather than rethrown, so one failed run does not reach the
                // background runner.
                _logger.LogError("An error occurred while updating share token states from remote: {0}", ex.FullMessage());
            }
        }

        /// <summary>
        /// Each token is updated and persisted on its own. One failure does not stop the others,
        /// and all failures are thrown together after the loop.
        /// </summary>
        private async Task UpdateShareTokenStatesFromRemote(CancellationToken cancellationToken = default)
        {
            PersistableSharedKeyInformation[] keyInfos = await _dynamicStorageManager.GetAsync().ConfigureAwait(false);

            List<Exception> exceptions = new();
            foreach (PersistableSharedKeyInformation persistable in keyInfos)
            {
                SharedKeyInformation info = persistable.ToInstance();

                try {
                    await UpdateShareTokenStateFromRemote(info, cancellationToken).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }

            if (exceptions.Count > 0)
            {
                throw new AggregateException(exceptions);
            }
        }

        private async Task<bool> UpdateShareTokenStateFromRemote(SharedKeyInformation info, CancellationToken cancellationToken = default)
        {
            Guard.NotNull(info, nameof(info));

            // Do not attempt anything if the token sharing already reached a final state…
            if (info.State is not SharingState.Registered)
            {
                return false;
            }

            IKeyExchangeApi keyExchangeApi = _apiProvider.GetKeyExchangeApi();

            try
            {
                string lang = _languageInfo.CurrentCulture;
                HttpResponseMessage response = await keyExchangeApi.RetrieveKeyForShareToken(info.ShareToken, lang, cancellationToken).ConfigureAwait(false);

                // Only 204, 423 and 404 change the state. Any other status leaves the token
                // Registered and returns false, so the next run asks again.
                if (response.StatusCode == HttpStatusCode.NoContent) // 204
                {
                    // Key was retrieved
                    info.State = SharingState.Retrieved;
                    await PersistSharedKeyInformation(info).ConfigureAwait(false);
                    return true;
                }
                else if (response.StatusCode == HttpStatusCode.Locked) // 423
                {
                    info.State = SharingState.RetrievalTimeout;
                    await PersistSharedKeyInformation(info).ConfigureAwait(false);
                    return true;
                }
                else if (response.StatusCode == HttpStatusCode.NotFound) // 404
                {
                    info.State = SharingState.InvalidatedByAction;
                    await PersistSharedKeyInformation(info).ConfigureAwait(false);
                    return true;
                }
            }
            catch (Exception ex)
            {
                // This also wraps failures of the persist step, not only of the HTTP call.
                throw new OperationFailedException($"Failed to retrieve key information for the share token {info.ShareToken} from the remote", ex);
            }

            return false;
        }

        private Task PersistSharedKeyInformation(SharedKeyInformation info)
        {
            PersistableSharedKeyInformation persistable = PersistableSharedKeyInformation.ForInstance(info);

            return _dynamicStorageManager.SetAsync(new[] { persistable });
        }

        private bool SimulateInAppBilling => _applicationConfiguration.SimulateInAppBilling;

        private async Task<uint> SumPurchasedContingentAsync()
        {
            // ToDictionary throws ArgumentException if two configured products normalize to the
            // same ID.
            Dictionary<string, PurchasableProductInfo> products = _applicationConfiguration.InAppBillingProducts
                .ToDictionary(p => NormalizeProductId(p.ProductId));

            // Purchases of products not in the configuration are ignored. Each purchase counts
            // separately, so a repeated product counts each time.
            IEnumerable<string> productsIds = (await _purchasesService.GetPurchasesAsync().ConfigureAwait(false))
                .Select(purchase => NormalizeProductId(purchase.ProductId))
                .Where(productId => products.ContainsKey(productId));

            // Example: configured A=5 and B=10, purchases A, B, A → 20.
            return (uint)productsIds.Sum(productId => products[productId].KeyContingent);
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // Clearing the field makes repeated Dispose calls do nothing.
            _backgroundOperationRegistration?.Dispose();
            _backgroundOperationRegistration = null;
        }
    }
}
