/*
 * Verifies in-app store purchases, keeps them in a dynamic storage manager and credits validated
 * ones to the key contingent. A new purchase is stored by SavePurchaseDataAsync together with its
 * signature data, and VerifyPurchase hands the platform check to the abstract DoVerify.
 * VerifyPurchase then stores the outcome: a failed item is saved as Invalid and announced on the
 * message bus, and a passed one is marked Validated through SaveSucceededPurchaseValidation.
 * RetryPurchaseItemValidationAsync and VerifyPurchasesAsync later reprocess stored items and add
 * them to the key contingent on success. The storage is the shared state, and all of these methods
 * read or write PersistablePurchaseItem records through it.
 */
namespace Torvitec.BleApp.Core.Services;

using System.Globalization;
using Torvitec.App.Core.Models;
using Torvitec.App.Core.Services;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Messages;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Persistance;
using Torvitec.BleApp.Core.WebApi;
using Torvitec.Core;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using Plugin.InAppBilling;
using PurchaseState = Plugin.InAppBilling.PurchaseState;
using SAL.DynamicStorage;

/// <summary>
/// Abstrakt Basisimplementierung einer In-App-Purchase Validation.
/// </summary>
/// <remarks>
/// Der Zwischenschritt über DoVerify dient lediglich dazu erweiterten OS-Code (aka. Xamarin) aufzunehmen
/// und ggf. Do-Verify abzuleiten.
/// </remarks>
public abstract class BaseInAppPurchaseVertificationService : IInAppBillingVerifyPurchase, IPurchaseItemService
{
    protected readonly IApiProviderService _apiProvider;

    protected readonly IApplicationConfiguration _applicationConfiguration;

    private readonly IMvxMessenger _messageBus;

    private readonly IEssentialsDeviceInfoService _deviceInfo;

    protected readonly ILogger _logger;

    private readonly IPurchasesService _purchaseService;

    /// <summary>
    /// Purchase records live here between app runs; the records hold their state as an int and
    /// their transaction date as a string that has to be parsed back.
    /// </summary>
    private readonly IDynamicStorageManager<PersistablePurchaseItem> _purchaseStorage;

    protected BaseInAppPurchaseVertificationService(
        IApiProviderService apiProvider,
        IApplicationConfiguration applicationConfiguration,
        ILogger logger,
        IDynamicStorageManager<PersistablePurchaseItem> purchaseStorage,
        IPurchasesService purchaseService,
        IMvxMessenger messageBus,
        IEssentialsDeviceInfoService deviceInfo)
    {
        Guard.NotNull(apiProvider, nameof(apiProvider));
        Guard.NotNull(applicationConfiguration, nameof(applicationConfiguration));
        Guard.NotNull(logger, nameof(logger));
        Guard.NotNull(purchaseStorage, nameof(purchaseStorage));
        Guard.NotNull(purchaseService, nameof(purchaseService));
        Guard.NotNull(messageBus, nameof(messageBus));
        Guard.NotNull(deviceInfo, nameof(deviceInfo));

        _apiProvider = apiProvider;
        _applicationConfiguration = applicationConfiguration;
        _logger = logger;
        _purchaseStorage = purchaseStorage;
        _purchaseService = purchaseService;
        _messageBus = messageBus;
        _deviceInfo = deviceInfo;
    }

    /// <summary>
    /// Returns every stored record converted to a PurchaseItem, with no filter on platform or
    /// state; empty storage gives an empty list.
    /// </summary>
    public async Task<List<PurchaseItem>> GetAllValidatedPurchaseItemsAsync()
    {
        var allKeyProductValidationItems = new List<PurchaseItem>();
        (await _purchaseStorage.GetAsync().ConfigureAwait(false)).ToList().ForEach(purchase => allKeyProductValidationItems.Add(purchase.ToInstance()));

        return allKeyProductValidationItems;
    }

    /// <summary>
    /// Returns Validated only when the store connection succeeds, VerifyPurchase passes and the key
    /// contingent update completes; any other outcome, including a thrown exception, returns
    /// Invalid.
    /// </summary>
    public async Task<PurchaseState> RetryPurchaseItemValidationAsync(PurchaseItem keyProductValidationItem)
    {
        Guard.NotNull(keyProductValidationItem, nameof(keyProductValidationItem));

        var purchaseState = PurchaseState.Invalid;

        try
        {
            _logger.LogTrace("Connecting to in app billing API?");

            // The billing API is resolved from the container on each call rather than injected.
            var inAppBilling = Mvx.IoCProvider.Resolve<IInAppBilling>();

            // If ConnectAsync reports false, verification is skipped but the disconnect below
            // still runs, and the result stays Invalid.
            if (await inAppBilling.ConnectAsync().ConfigureAwait(false))
            {
                _logger.LogTrace("Connected to in app billing API?");

                if (await VerifyPurchase(
                    keyProductValidationItem.ToInAppBillingPurchase(),
                    keyProductValidationItem.SignatureData,
                    keyProductValidationItem.Signature,
                    keyProductValidationItem.ProductSkuId,
                    keyProductValidationItem.TransactionId).ConfigureAwait(false))
                {
                    var persistablePurchaseItem = PersistablePurchaseItem.ForInstance(keyProductValidationItem);

                    await SaveSucceededPurchaseValidation(persistablePurchaseItem).ConfigureAwait(false);

                    // The purchase service is resolved again from the container here instead of
                    // using the injected field.
                    var purchaseService = Mvx.IoCProvider.Resolve<IPurchasesService>();
                    Guard.NotNull(purchaseService, nameof(purchaseService));

                    await purchaseService.AddToKeyContingent(keyProductValidationItem).ConfigureAwait(false);

                    // Set only after the record is saved and the contingent is updated, so an
                    // exception in either step leaves the result at Invalid.
                    purchaseState = PurchaseState.Validated;
                }
            }

            _logger.LogTrace("Disconnectingfrom in app billing API?");

            await inAppBilling.DisconnectAsync();
        }
        catch (InAppBillingPurchaseException ex)
        {
            // Exceptions are logged and swallowed; the caller only sees the Invalid state.
            _logger.LogWarning($"Failed to connect to in app billing API: {ex}");
        }
        catch (Exception ex)
        {
            // This also catches the ArgumentException from SaveSucceededPurchaseValidation when a
            // stored date matches none of the known formats.
            _logger.LogDebug($"Retrying Validation fails with: {ex}");
        }

        return purchaseState;
    }

    /// <summary>
    /// Stores a received purchase without verifying it, keeping the signed data and signature for
    /// later re-verification; the device platform is recorded so VerifyPurchasesAsync only retries
    /// items made on this platform.
    /// </summary>
    public async Task SavePurchaseDataAsync(
        InAppBillingPurchase purchase,
        string signedData,
        string signature,
        string? productId = null,
        string? transactionId = null)
    {
        Guard.NotNull(purchase, nameof(purchase));

        var purchaseItem = new PurchaseItem(purchase.Id, purchase.ProductId, purchase.TransactionDateUtc.ToLocalTime(), _deviceInfo.Platform.ToString())
        {
            Payload = purchase.Payload,
            ProductSkuId = purchase.ProductId,
            PurchaseOrderId = purchase.Id,
            Signature = signature,
            SignatureData = signedData,
            Token = purchase.PurchaseToken,
            State = purchase.State,
            TransactionId = transactionId,
        };

        var persistablePurchaseItem = PersistablePurchaseItem.ForInstance(purchaseItem);

        await _purchaseStorage.SetAsync(persistablePurchaseItem).ConfigureAwait(false);

        // Subscribers are told that purchase data changed after the record has been written.
        _messageBus.Publish(new SignificantDataChangeMessage(this, purchaseItem.ToInAppBillingPurchase()));
    }

    /// <summary>
    /// Builds a PurchaseItem from the store purchase and persists it with the verdict from
    /// DoVerify; the transaction date is converted to local time before it is stored.
    /// </summary>
    public async Task<bool> VerifyPurchase(InAppBillingPurchase purchase, string signedData, string signature, string? productId = null, string? transactionId = null)
    {
        // In simulation mode every purchase counts as valid, and nothing is stored or published.
        if (_applicationConfiguration.SimulateInAppBilling)
        {
            return true;
        }

        var validationSucceeded = await DoVerify(signedData, signature, productId, transactionId).ConfigureAwait(false);

        var purchaseItem = new PurchaseItem(purchase.Id, purchase.ProductId, purchase.TransactionDateUtc.ToLocalTime(), _deviceInfo.Platform.ToString())
        {
            Payload = purchase.Payload,
            ProductSkuId = purchase.ProductId,
            PurchaseOrderId = purchase.Id,
            Signature = signature,
            SignatureData = signedData,
            Token = purchase.PurchaseToken,
            State = purchase.State,
            TransactionId = transactionId,
        };

        // A failed check overwrites the store's state with Invalid, so VerifyPurchasesAsync will
        // pick the item up again; only this branch publishes a change message.
        if (!validationSucceeded)
        {
            purchaseItem.State = PurchaseState.Invalid;

            var persistablePurchaseItem = PersistablePurchaseItem.ForInstance(purchaseItem);

            await _purchaseStorage.SetAsync(persistablePurchaseItem).ConfigureAwait(false);

            _messageBus.Publish(new SignificantDataChangeMessage(this, purchaseItem.ToInAppBillingPurchase()));
        }
        else
        {
            var persistablePurchaseItem = PersistablePurchaseItem.ForInstance(purchaseItem);

            await SaveSucceededPurchaseValidation(persistablePurchaseItem).ConfigureAwait(false);
        }

        return validationSucceeded;
    }

    /// <summary>
    /// Starts one thread-pool task per retryable record and returns them without awaiting, so the
    /// caller must await the list to observe completion or exceptions.
    /// </summary>
    public async Task<List<Task>> VerifyPurchasesAsync()
    {
        var purchases = await _purchaseStorage.GetAsync();

        var tasks = new List<Task>();

        foreach (var purchase in purchases)
        {
            // Records from another platform are skipped; for example, an item saved on a different
            // device platform is not retried here even if it is Invalid.
            if (purchase.Platform == _deviceInfo.Platform.ToString())
            {
                // Only Invalid and Purchased records are retried; Validated and any other state
                // are left alone.
                switch ((PurchaseState)purchase.PurchaseState)
                {
                    case PurchaseState.Invalid:
                    case PurchaseState.Purchased:
                        tasks.Add(Task.Run(async () =>
                        {
                            // The foreach variable is a fresh variable in each iteration, so each
                            // task works on its own record.
                            var retryPurchase = purchase.ToInstance().ToInAppBillingPurchase();

                            if (await VerifyPurchase(
                                retryPurchase,
                                purchase.SignatureData,
                                purchase.Signature,
                                purchase.ProductSkuId,
                                purchase.TransactionId).ConfigureAwait(false))
                            {
                                await SaveSucceededPurchaseValidation(purchase).ConfigureAwait(false);

                                // A successful retry credits the key contingent through the
                                // injected purchase service.
                                await _purchaseService.AddToKeyContingent(purchase.ToInstance()).ConfigureAwait(false);
                            }
                        }));
                        break;
                }
            }
        }

        return tasks;
    }

    /// <summary>
    /// Platform-specific check called only by VerifyPurchase when simulation is off; true leads to
    /// a Validated record and false to an Invalid one.
    /// </summary>
    protected abstract Task<bool> DoVerify(string signedData, string signature, string? productId, string? transactionId);

    /// <summary>
    /// Marks the given record as Validated and writes it back, but first requires its stored
    /// transaction date to parse.
    /// </summary>
    private async Task SaveSucceededPurchaseValidation(PersistablePurchaseItem purchase)
    {
        Guard.NotNull(purchase, nameof(purchase));

        var transactionDate = new DateTime();

        // Any stops at the first format that parses, using the current culture; if no format
        // matches, the method throws before the record is changed or saved.
        if (!PersistanceConfiguration.DateTimeFormats.Any(f => DateTime.TryParseExact(
            purchase.TransactionDateTimeUTC,
            f,
            CultureInfo.CurrentCulture,
            DateTimeStyles.None,
            out transactionDate)))
        {
            throw new ArgumentException("Unrecognized date format: TransactionDateTimeUTC");
        }

        var inAppPurchase = new InAppBillingPurchase
        {
            AutoRenewing = false,
            Id = purchase.PurchaseOrderId,
            Payload = purchase.Payload,
            ProductId = purchase.ProductSkuId,
            PurchaseToken = purchase.PurchaseToken,
            State = (PurchaseState)purchase.PurchaseState,
            TransactionDateUtc = transactionDate,
            ConsumptionState = ConsumptionState.NoYetConsumed,
        };

        // The caller's record object itself is changed before it is written.
        purchase.PurchaseState = (int)PurchaseState.Validated;

        await _purchaseStorage.SetAsync(purchase).ConfigureAwait(false);
    }
}
