/*
 * Wraps one in-app billing product for display in a list, exposing its name, description,
 * localized price and a purchase command. A purchase publishes a START message on the messenger
 * and sets Busy while the key contingent service buys the product. It ends by publishing exactly
 * one SUCCESS or FAILED message and clearing Busy. Failures that should be shown to the user are
 * raised through ErrorOccurredInteraction, which the view subscribes to.
 */
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Localization;
using Torvitec.BleApp.Core.Messages;
using Torvitec.BleApp.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Plugin.InAppBilling;
using System;
using System.Threading.Tasks;
using static Torvitec.Core.Guard;
using PurchaseState = Torvitec.BleApp.Core.Messages.PurchaseState;

namespace Torvitec.BleApp.Core.ViewModels;

public class ProductViewModel : BaseItemViewModel
{
    private readonly InAppBillingProduct _product;
    private readonly IKeyContingentService _keyContingentService;
    private readonly IMvxLanguageBinder _textProvider;
    private readonly IMvxMessenger _messageBus;

    private bool _busy = false;

    private IMvxAsyncCommand _purchaseCommand;
    /// <summary>
    /// The view subscribes to this interaction to display error text. Raising it has no effect
    /// until something has subscribed.
    /// </summary>
    private readonly MvxInteraction<string> _errorOccurred = new();

    public ProductViewModel(
        InAppBillingProduct product,
        IKeyContingentService keyContingentService,
        IMvxLanguageBinder textProvider,
        IMvxMessenger messagegBus)
    {
        Torvitec.Core.Guard.NotNull(product, nameof(product));
        Torvitec.Core.Guard.NotNull(keyContingentService, nameof(keyContingentService));
        Torvitec.Core.Guard.NotNull(textProvider, nameof(textProvider));
        Torvitec.Core.Guard.NotNull(messagegBus, nameof(messagegBus));

        _product = product;
        _keyContingentService = keyContingentService;
        _textProvider = textProvider;
        _messageBus = messagegBus;
    }

    public string Name => _product.Name;

    public string Description => _product.Description;

    public string Price => _product.LocalizedPrice;

    public IMvxAsyncCommand PurchaseCommand => _purchaseCommand ?? (_purchaseCommand = new MvxAsyncCommand(DoPurchaseProduct));

    public bool Busy
    {
        get
        {
            return _busy;
        }
        set
        {
            SetProperty(ref _busy, value);
        }
    }

    public IMvxInteraction<string> ErrorOccurredInteraction => _errorOccurred;

    private async Task DoPurchaseProduct()
    {
        var purchasedProductMessage = new ProductPurchaseStateMessage(this, PurchaseState.START);
        _messageBus.Publish(purchasedProductMessage);
        // The final message is prepared as SUCCESS in advance. Each catch block replaces it with
        // FAILED, and the finally block publishes whichever message is current.
        purchasedProductMessage = new ProductPurchaseStateMessage(this, PurchaseState.SUCCESS);

        try
        {
            // Busy is set inside the try block so that the finally block clears it even if the
            // purchase throws.
            Busy = true;
            // ConfigureAwait(false) lets the catch and finally code, including the property change
            // and the publish, run off the original context.
            await _keyContingentService.PurchaseProductAsync(_product).ConfigureAwait(false);
        }
        catch (InAppBillingPurchaseException e)
        {
            purchasedProductMessage = new ProductPurchaseStateMessage(this, PurchaseState.FAILED);
            // Billing errors are translated through the language binder. A non-displayable error
            // still yields FAILED but shows the user nothing.
            var translatedError = new TranslatedPurchaseError(e.PurchaseError, _textProvider);

            if (translatedError.IsDisplayable)
            {
                _errorOccurred.Raise(translatedError.ErrorMessage);
            }
        }
        catch (Exception e)
        {
            purchasedProductMessage = new ProductPurchaseStateMessage(this, PurchaseState.FAILED);
            // Any other exception is also treated as a failed purchase, and its text comes from
            // UserfacingExceptions.
            _errorOccurred.Raise(UserfacingExceptions.Message(e));
        }
        finally
        {
            Busy = false;
            _messageBus.Publish(purchasedProductMessage);
        }
    }
}
