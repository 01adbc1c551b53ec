/*
 * Presents one purchase record as display strings and a status icon, and offers a retry of its
 * validation. The constructor copies the record's fields into text properties and then resolves
 * device info, user dialogs and the language binder from the MvvmCross IoC container. A retry is
 * refused with an alert when the record's platform differs from the current device's platform.
 * Otherwise it awaits the record's own validation and refreshes the texts. Busy is true while a
 * retry is running.
 */
using Acr.UserDialogs;
using Torvitec.App.Core.ViewModels;
using Torvitec.App.Core.Services;
using Torvitec.BleApp.Core.Models;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Localization;
using Plugin.InAppBilling;
using System;
using System.Windows.Input;
using static Torvitec.Core.Guard;

namespace Torvitec.BleApp.Core.ViewModels;

public class PurchaseItemViewModel : BaseItemViewModel
{
    private readonly IUserDialogs _userDialogs;
    private readonly PurchaseItem _purchaseItem;
    private readonly IEssentialsDeviceInfoService _deviceInfo;
    private readonly IMvxLanguageBinder _languageBinder;

    private bool _busy;

    private string _title;
    private string _timeStamp;
    private string _productId;
    private string _validationState;

    private ICommand _triggerRetryValidateInAppPurchase;

    public string Title
    {
        get
        {
            return _title;
        }
        set
        {
            SetProperty(ref _title, value);
        }
    }
    public string TimeStampText
    {
        get
        {
            return _timeStamp;
        }
        set
        {
            SetProperty(ref _timeStamp, value);
        }
    }
    public string ValidationStateText
    {
        get
        {
            return _validationState;
        }
        set
        {
            SetProperty(ref _validationState, value);
        }
    }
    public string ProductIdText
    {
        get
        {
            return _productId;
        }
        set
        {
            SetProperty(ref _productId, value);
        }
    }

    public PurchaseItemViewModel(PurchaseItem purchaseItem)
    {
        _purchaseItem = purchaseItem;
        Busy = false;
        // Runs before the services are resolved, which works because SetAllProperties reads only
        // _purchaseItem.
        SetAllProperties();

        // Services are resolved from the global container, so it must be initialized before any
        // item is constructed.
        var deviceInfo = Mvx.IoCProvider!.Resolve<IEssentialsDeviceInfoService>();
        Torvitec.Core.Guard.NotNull(deviceInfo, nameof(deviceInfo));
        _deviceInfo = deviceInfo;

        var userDialogs = Mvx.IoCProvider!.Resolve<IUserDialogs>();
        Torvitec.Core.Guard.NotNull(userDialogs, nameof(userDialogs));
        _userDialogs = userDialogs;

        var languageBinder = Mvx.IoCProvider!.Resolve<IMvxLanguageBinder>();
        Torvitec.Core.Guard.NotNull(languageBinder, nameof(languageBinder));
        _languageBinder = languageBinder;
    }

    public ICommand TriggerRetryValidatingInAppPurchase => _triggerRetryValidateInAppPurchase ?? (_triggerRetryValidateInAppPurchase = new MvxAsyncCommand(TriggerRetryValidationInAppPurchase));

    public string IconName
    {
        get
        {
            // Purchased maps to "ic_ok", Failed maps to "ic_error", and every other state maps to
            // "ic_maintenance".
            switch (_purchaseItem.State)
            {
                case PurchaseState.Purchased:
                    return "ic_ok";
                case PurchaseState.Failed:
                    return "ic_error";
                default:
                    return "ic_maintenance";
            }
        }
    }

    private void SetAllProperties()
    {
        Title = _purchaseItem.ProductSkuId.ToUpper();
        // The "G" format uses the current culture's short date followed by its long time.
        TimeStampText = _purchaseItem.LocalTransactionDate.ToString("G");
        ValidationStateText = _purchaseItem.State.ToString();
        ProductIdText = _purchaseItem.TransactionId;
        // IconName is computed from the item's state, so its change has to be raised explicitly
        // whenever the texts are refreshed.
        RaisePropertyChanged(() => IconName);
    }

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

    private async System.Threading.Tasks.Task TriggerRetryValidationInAppPurchase()
    {
        Busy = true;
        // Compares the device platform's string form with the stored platform string, so the two
        // must match exactly for the retry to proceed.
        if (_deviceInfo.Platform.ToString() != _purchaseItem.Platform)
        {
            // Busy is cleared before the alert is awaited, so the busy indicator does not stay
            // visible while the dialog is open.
            Busy = false;
            // The localized text fills in the record's stored platform and the current device
            // platform, in that order.
            await _userDialogs.AlertAsync(_languageBinder.GetText("key_validation_platform_error_message", _purchaseItem.Platform, _deviceInfo.Platform.ToString()), Strings.KeyValidationPlatformErrorTitle, Strings.CommonConfirm).ConfigureAwait(false);
            return;
        }

        await _purchaseItem.TryPurchaseItemValidationAsync();
        // After validation the item's state may have changed, so all texts and the icon are
        // rebuilt.
        SetAllProperties();
        Busy = false;
    }

    public void Dispose()
    {
       
    }
}
