/*
 * Drives the in-app message list page. Prepare stores the title, package name, language and error
 * text from the navigation parameter. Each time the view appears, the messages are loaded from the
 * message service and the bound collection is rebuilt on the main thread. The refresh command
 * first asks the service to fetch messages from the backend for the stored language. When that
 * fetch reports failure it shows the general error text, and it reloads the list in either case.
 * State moves between Loading and ShowData, and Busy and NoData are derived from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Torvitec.App.Core.Models.InAppMessage;
using Torvitec.App.Core.Models.ViewModelParameters;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.Services;
using Torvitec.Core;
using Torvitec.Core.Linq;
using Torvitec.Core.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.ViewModels;

namespace Torvitec.App.Core.ViewModels.InAppMessage
{
public class InAppMessageListViewModel : 
  PageViewModel<InAppMessageListParameter>,
  IMvxViewModel
{
  private readonly IMvxExtendedNavigationService _navigationService;
  private readonly IMvxIoCProvider _iocProvider;
  private readonly IInAppMessageService _inAppMessageService;
  private string _packageName;
  private Uri _backendUri;
  private string _languageId;
  private string _generalErrorMessage;
  private IMvxAsyncCommand<InAppMessageItemViewModel> _itemSelectedCommand;
  private ICommand _triggerRefreshInAppMessages;
  private string _errorMessage;
  /// <summary>
  /// Starts at Loading, the enum's first value. Changes go through the State setter so that Busy
  /// and NoData are notified again.
  /// </summary>
  protected InAppMessageListViewModel.ViewState _state;
  private MvxObservableCollection<InAppMessageItemViewModel> _inAppMessages;

  public IMvxAsyncCommand<InAppMessageItemViewModel> ItemSelectedCommand => this._itemSelectedCommand ?? (this._itemSelectedCommand = (IMvxAsyncCommand<InAppMessageItemViewModel>) new MvxAsyncCommand<InAppMessageItemViewModel>(new Func<InAppMessageItemViewModel, Task>(this.TriggerItemSelected), (Func<InAppMessageItemViewModel, bool>) null, false));

  public MvxObservableCollection<InAppMessageItemViewModel> InAppMessages => this._inAppMessages;

  /// <summary>
  /// True whenever the collection is empty in either defined state, so the no-data view can show
  /// while a first load is still running.
  /// </summary>
  public bool NoData => this._state == InAppMessageListViewModel.ViewState.ShowData && this.InAppMessages.Count == 0 || this._state == InAppMessageListViewModel.ViewState.Loading && this.InAppMessages.Count == 0;

  protected InAppMessageListViewModel.ViewState State
  {
    get => this._state;
    set
    {
      // SetProperty returns false when the value is unchanged, so no extra notifications fire in
      // that case.
      if (!this.SetProperty<InAppMessageListViewModel.ViewState>(ref this._state, value, nameof (State)))
        return;
      this.RaisePropertyChanged<bool>((Expression<Func<bool>>) (() => this.Busy));
      this.RaisePropertyChanged<bool>((Expression<Func<bool>>) (() => this.NoData));
    }
  }

  public string ErrorMessage
  {
    get => this._errorMessage;
    private set
    {
      if (!this.SetProperty<string>(ref this._errorMessage, value, nameof (ErrorMessage)))
        return;
      this.RaisePropertyChanged<bool>((Expression<Func<bool>>) (() => this.HasErrorMessage));
    }
  }

  public bool Busy => this._state == InAppMessageListViewModel.ViewState.Loading;

  public bool HasErrorMessage => this.ErrorMessage != null;

  /// <summary>
  /// Chooses a no-data image by package name. Any other package name, including null before Prepare
  /// has run, falls back to ic_no_data.
  /// </summary>
  public string ImageName
  {
    get
    {
      string packageName = this._packageName;
      switch (packageName)
      {
        case "eu.torvitec.midazo.telnotra":
          return "ic_no_data_midazo";
        case "eu.torvitec.cynetec.telnotra":
          return "ic_no_data_cynetec";
        case "eu.torvitec.velretix.telnotra":
          return "ic_no_data_velretix";
        case "eu.torvitec.cymero.telnotra":
          return "ic_no_data_cymero";
        default:
          return "ic_no_data";
      }
    }
  }

  public ICommand TriggerRefreshInAppMessagesCommand => this._triggerRefreshInAppMessages ?? (this._triggerRefreshInAppMessages = (ICommand) new MvxAsyncCommand(new Func<Task>(this.TriggerRefreshInAppMessagesAsync), (Func<bool>) null, false));

  public InAppMessageListViewModel(
    IMvxExtendedNavigationService navigationService,
    IMvxIoCProvider iocProvider,
    IInAppMessageService inAppMessageService)
  {
    Guard.NotNull((object) navigationService, nameof (navigationService), (string) null);
    Guard.NotNull((object) iocProvider, nameof (iocProvider), (string) null);
    Guard.NotNull((object) inAppMessageService, nameof (inAppMessageService), (string) null);
    this._navigationService = navigationService;
    this._iocProvider = iocProvider;
    this._inAppMessageService = inAppMessageService;
    // _state already defaults to Loading, so SetProperty reports no change here and no
    // notifications fire before the collection exists.
    this.State = InAppMessageListViewModel.ViewState.Loading;
    this._inAppMessages = new MvxObservableCollection<InAppMessageItemViewModel>();
  }

  private async Task TriggerRefreshInAppMessagesAsync()
  {
    this.State = InAppMessageListViewModel.ViewState.Loading;
    // Cleared first so that an error from an earlier refresh disappears when this one starts.
    this.ErrorMessage = (string) null;
    if (!await this._inAppMessageService.FetchAllInAppMessagesFromBackendAsync(this._languageId, "").ConfigureAwait(false))
      this.ErrorMessage = this._generalErrorMessage;
    // Runs even when the fetch failed, so the list is reloaded from the service in both cases.
    await this.LoadInAppMessages().ConfigureAwait(false);
  }

  public override void ViewAppeared()
  {
    base.ViewAppeared();
    // Not awaited; InterceptFailures is attached to the task. The load repeats every time the view
    // appears.
    this.LoadInAppMessages().InterceptFailures();
  }

  public override void Prepare(InAppMessageListParameter parameter)
  {
    this.Title = parameter.Title;
    this._packageName = parameter.PackageName;
    this._backendUri = parameter.BackendUri;
    this._languageId = parameter.LanguageId;
    this._generalErrorMessage = parameter.ErrorMessage;
  }

  private async Task LoadInAppMessages()
  {
    IEnumerable<InAppMessageModel> inAppMessagesAsync = await this._inAppMessageService.GetAllInAppMessagesAsync().ConfigureAwait(false);
    // The result is copied into a new list because UpdateView reverses it in place.
    List<InAppMessageModel> newInAppMessageModels = new List<InAppMessageModel>(inAppMessagesAsync);
    this.UpdateView(newInAppMessageModels);
    // ShowData is set once the rebuild has been handed to UpdateView. The following
    // RaiseAllPropertiesChanged refreshes every binding, including NoData.
    this.State = InAppMessageListViewModel.ViewState.ShowData;
    await this.RaiseAllPropertiesChanged().ConfigureAwait(false);
  }

  private void UpdateView(List<InAppMessageModel> newInAppMessageModels)
  {
    // The bound collection is changed only inside this main-thread callback.
    this.InvokeOnMainThread((Action) (() =>
    {
      this._inAppMessages.Clear();
      if (newInAppMessageModels.IsEmpty<InAppMessageModel>())
        return;
      // Reverses the copy in place, so rows appear in the opposite order to the service's result:
      // if A, B, C arrive, C, B, A are shown.
      newInAppMessageModels.Reverse();
      foreach (InAppMessageModel inAppMessage in newInAppMessageModels)
      {
        InAppMessageModel inAppMessageModel = inAppMessage;
        // The collection was cleared above, so a match here can only be a row added earlier in
        // this same pass for an equal model.
        InAppMessageItemViewModel old = this._inAppMessages.FirstOrDefault<InAppMessageItemViewModel>((Func<InAppMessageItemViewModel, bool>) (x => x.InAppMessage == inAppMessageModel));
        // The dictionary key must match the item constructor's parameter name inAppMessageModel.
        // The navigation service argument is left to the container.
        InAppMessageItemViewModel messageItemViewModel = this._iocProvider.IoCConstruct<InAppMessageItemViewModel>((IDictionary<string, object>) new Dictionary<string, object>()
        {
          {
            "inAppMessageModel",
            (object) inAppMessageModel
          }
        });
        if (old != (InAppMessageItemViewModel) null)
        {
          // An equal row is replaced only when its read flag differs. Otherwise the existing row
          // is kept and no duplicate is added.
          if (messageItemViewModel.InAppMessage.IsRead != old.InAppMessage.IsRead)
          {
            int index = this._inAppMessages.IndexOf(old);
            this._inAppMessages[index] = messageItemViewModel;
          }
        }
        else
          this._inAppMessages.Add(messageItemViewModel);
      }
    }), true);
  }

  private async Task TriggerItemSelected(InAppMessageItemViewModel item)
  {
    // The selected item must not be null; its model is passed on to the detail page.
    InAppMessageParameter parameter = new InAppMessageParameter(item.InAppMessage);
    await this._navigationService.Navigate<InAppMessageDetailViewModel, InAppMessageParameter>(parameter).ConfigureAwait(false);
  }

  protected enum ViewState
  {
    Loading,
    ShowData,
  }
}
}
