/*
 * Lists the user's validated purchase items with a loading, empty or error state. When the view
 * appears, or the refresh command runs, it shows a loading dialog, fetches the items from the
 * purchase item service and waits two seconds. It then either wraps each item in a
 * PurchaseItemViewModel and shows the data, or switches to the empty state. On any exception it
 * clears the existing list, enters the error state and sets a fixed error message. NoData is
 * derived from State, HasErrorMessage from ErrorMessage, and ImageName picks an empty-state
 * picture per OEM customer.
 */
using Acr.UserDialogs;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Services;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using static Torvitec.Core.Guard;

namespace Torvitec.BleApp.Core.ViewModels;

public class PurchaseItemListViewModel : PageViewModel
{
    private readonly IUserDialogs _userDialogs;
    private readonly IPurchaseItemService _purchaseItemService;
    protected readonly ILogger _logger;
    private ObservableCollection<PurchaseItemViewModel> _purchaseItemViewModels = null;
    private ICommand _triggerPurchaseItemValidationInfo;
    private bool haveData;

    /// <summary>
    /// The view starts in NoDataLoading, so NoData is true before the first load finishes.
    /// </summary>
    protected ViewState _state = ViewState.NoDataLoading;
    protected string _errorMessage;

    public PurchaseItemListViewModel(ILogger logger, IUserDialogs userDialogs, IPurchaseItemService purchaseItemService)
    {
        Torvitec.Core.Guard.NotNull(logger, nameof(logger));
        Torvitec.Core.Guard.NotNull(userDialogs, nameof(userDialogs));
        Torvitec.Core.Guard.NotNull(purchaseItemService, nameof(purchaseItemService));

        _logger = logger;
        _userDialogs = userDialogs;
        _purchaseItemService = purchaseItemService;
        Title = Strings.KeyValidationTitle;
    }

    public ICommand TriggerRefreshPurchaseItemValidationInfoCommand => _triggerPurchaseItemValidationInfo ?? (_triggerPurchaseItemValidationInfo = new MvxCommand(TriggerRefreshPurchaseItemValidationInfo));

    public bool NoData
    {
        get
        {
            // Every state except ShowData counts as having no data.
            return _state == ViewState.NoData ||
                _state == ViewState.NoDataLoading ||
                _state == ViewState.NoDataError;
        }
    }

    protected ViewState State
    {
        get
        {
            return _state;
        }
        set
        {
            // NoData is re-raised only when the state actually changes, because it is derived from
            // _state.
            if (SetProperty(ref _state, value))
            {
                RaisePropertyChanged(() => NoData);
            }
        }
    }

    public string ImageName
    {
        get
        {
            // Chosen by the configured customer app id. For example, Cymero yields
            // "ic_no_data_cymero", and any id not listed here yields "ic_no_data".
            if (OemConfiguration.CustomerAppId == CustomAppId.Midazo)
            {
                return "ic_no_data_midazo";
            }
            else if (OemConfiguration.CustomerAppId == CustomAppId.Cynetec)
            {
                return "ic_no_data_cynetec";
            }
            else if (OemConfiguration.CustomerAppId == CustomAppId.Cymero)
            {
                return "ic_no_data_cymero";
            }
            else if (OemConfiguration.CustomerAppId == CustomAppId.Velretix)
            {
                return "ic_no_data_velretix";
            }
            else
            {
                return "ic_no_data";
            }
        }
    }
    public string ErrorMessage
    {
        get
        {
            return _errorMessage;
        }
        private set
        {
            if (SetProperty(ref _errorMessage, value))
            {
                // The message is logged and HasErrorMessage is re-raised only when the value
                // changes.
                _logger.LogDebug("Setting error message to \"{ErrorMessages}\"", value);
                RaisePropertyChanged(() => HasErrorMessage);
            }
        }
    }

    public bool HasErrorMessage
    {
        // Only null means no message, so an empty string would still count as an error message.
        get { return ErrorMessage != null; }
    }

    public ObservableCollection<PurchaseItemViewModel> PurchaseItems
    {
        get { return _purchaseItemViewModels; }
        set
        {
            SetProperty(ref _purchaseItemViewModels, value);
            // Raising the change again ensures a notification even when the same collection
            // instance is assigned, because SetProperty stays silent in that case.
            RaisePropertyChanged(nameof(PurchaseItems));
        }
    }

    public override void ViewAppeared()
    {
        base.ViewAppeared();
        TriggerRefreshPurchaseItemValidationInfo();
    }

    /// <summary>
    /// This method is async void, so every failure has to be handled by the catch block below.
    /// Exceptions thrown by OnPurchaseItemValidationInfoLoaded are caught there as well.
    /// </summary>
    private async void TriggerRefreshPurchaseItemValidationInfo()
    {
        try
        {
            haveData = true;
            // The loading dialog shown here is hidden in each branch of
            // OnPurchaseItemValidationInfoLoaded or in the catch block.
            _userDialogs.Loading().Show();
            List<PurchaseItem> purchaseItems = await _purchaseItemService.GetAllValidatedPurchaseItemsAsync();
            // Adds a fixed two-second wait after the fetch and before the list or state is
            // updated.
            await System.Threading.Tasks.Task.Delay(2000);
            OnPurchaseItemValidationInfoLoaded(purchaseItems);
        }
        catch (Exception e)
        {
            OnPurchaseItemValidationInfoLoadError(e);
            haveData = false;
            _userDialogs.Loading().Hide();
        }
    }

    private void OnPurchaseItemValidationInfoLoaded(ICollection<PurchaseItem> purchaseItems)
    {
        // An empty result switches to NoData without replacing PurchaseItems, so the view model
        // keeps whatever collection it already held.
        if (purchaseItems.Count() > 0)
        {
            PurchaseItems = new ObservableCollection<PurchaseItemViewModel>(purchaseItems.Select(c => new PurchaseItemViewModel(c)).ToList());
            haveData = true;
            State = ViewState.ShowData;
            // Re-raises every property, which also refreshes NoData, ImageName and HasErrorMessage
            // at once.
            RaiseAllPropertiesChanged();
            _userDialogs.Loading().Hide();
        }
        else
        {
            State = ViewState.NoData;
            _userDialogs.Loading().Hide();
        }
        // A successful load, whether empty or not, clears any earlier error message.
        ErrorMessage = null;
    }

    private void OnPurchaseItemValidationInfoLoadError(Exception exception)
    {
        // The collection is still null if no load has succeeded yet, hence the check.
        if (_purchaseItemViewModels != null)
        {
            _purchaseItemViewModels.Clear();
        }

        State = ViewState.NoDataError;
        ErrorMessage = "Irgendwas ist schief gegangen bitte versuch es erneut";
    }

    protected enum ViewState
    {
        NoDataError,
        NoDataLoading,
        NoData,
        ShowData
    }
}
