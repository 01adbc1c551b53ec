/*
 * Shows a summary of an appliance's diagnostics data and lets the user refresh it from the device.
 * Prepare stores the appliance, picks an initial view state and creates a connectivity object
 * whose IsConnected changes drive CanLoadDiagnosticsData and the not-in-range message.
 * ViewAppearing and a successful refresh both feed a DiagnosticsDataSet into UpdateView.
 * UpdateView copies values into bindable properties and item collections. The private ViewState
 * decides Busy, BusyLabel and NoData, and each change to it raises those three. Load failures are
 * mapped to localized error messages and to an error state that depends on whether data was shown
 * before.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Torvitec.App.Core.DiagnosticModels;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Models.DiagnosticModels;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core;
using Torvitec.BleApp.Core.Commands;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Extensions;
using Torvitec.BleApp.Core.Models.Connectivity;
using Torvitec.BleApp.Core.Models.DiagnosticData;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.ViewModels.DiagnosticsData;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.WeakSubscription;

namespace Torvitec.BleApp.Core.ViewModels.TabOverview
{
    /// <summary>
    /// Diagnostics
    /// NOC-398
    /// </summary>
    public class BasicDiagnosticsDataViewModel : PageViewModel<ApplianceParameter>,
        IViewModelVisibility, IHasCloseCommand
    {
        private readonly IMvxExtendedNavigationService _navigationService;
        private readonly IDiagnosticsDataService _diagnosticsDataService;
        /// <summary>
        /// These dependencies are protected so derived view models can use them alongside the base
        /// load logic.
        /// </summary>
        protected readonly IKeyChainService _keyChainService;
        protected readonly IApplianceConnectivityFactory _applianceConnectivityFactory;
        protected readonly IDeviceScannerService _deviceScannerService;
        /// <summary>
        /// The command backing fields stay null until their public properties are first read, which
        /// creates and caches each command.
        /// </summary>
        private ICommand _triggerRefreshDiagnosticsData;
        private ICommand _showExtendedDiagnosticsData;
        private ICommand _triggerShowDeviceLogListCommand;
        private ICommand _showSupportCommand;
        private ICommand _closeCommand;

        protected readonly ILogger _logger;

        /// <summary>
        /// Backing field of State, read directly by Busy, NoData and BusyLabel.
        /// </summary>
        protected ViewState _state;
        private DateTime _comissioning;
        private string _lastDataRequest;
        private string _operatingHours;
        private long _doorCyclesTotal;
        private long _incompleteDoorCycles;
        private long _completeDoorCycles;
        private long _factoryResetCounter;
        private DateTime _lastFactoryReset;
        protected string _errorMessage;
        private bool _hasDiagnosticsData;
        private bool _viewModelIsVisible;

        /// <summary>
        /// Holds the most recent set returned by the diagnostics service; it is replaced on each
        /// successful refresh.
        /// </summary>
        DiagnosticsDataSet _rawDiagnosticsData;

        private ObservableCollection<DiagnosticsItemViewModel> _lastLearningTrips;
        private ObservableCollection<DiagnosticsItemViewModel> _lastRides;
        private ObservableCollection<DiagnosticsItemViewModel> _lastErrors;
        private ObservableCollection<DiagnosticsItemViewModel> _serviceIndicators;

        protected IAppliance _appliance;

        protected IApplianceConnectivity _connectivity;

        protected IAppliance? Appliance => _appliance;

        /// <summary>
        /// Rejects null for each dependency through Guard. The connectivity object is not created
        /// here but later, in Prepare(IAppliance).
        /// </summary>
        public BasicDiagnosticsDataViewModel(IMvxExtendedNavigationService mvxNavigationService,
            IDiagnosticsDataService diagnosticsDataService,
            IKeyChainService keyChainService,
            ILogger logger,
            IApplianceConnectivityFactory applianceConnectivityFactory,
            IDeviceScannerService deviceScannerService,
            IDataAnalysisService dataAnalysisService
            )
        {
            Guard.NotNull(mvxNavigationService, nameof(mvxNavigationService));
            Guard.NotNull(diagnosticsDataService, nameof(diagnosticsDataService));
            Guard.NotNull(keyChainService, nameof(keyChainService));
            Guard.NotNull(deviceScannerService, nameof(deviceScannerService));
            Guard.NotNull(logger, nameof(logger));
            Guard.NotNull(applianceConnectivityFactory, nameof(applianceConnectivityFactory));
            Guard.NotNull(dataAnalysisService, nameof(dataAnalysisService));

            _navigationService = mvxNavigationService;
            _diagnosticsDataService = diagnosticsDataService;
            _keyChainService = keyChainService;
            _deviceScannerService = deviceScannerService;
            _applianceConnectivityFactory = applianceConnectivityFactory;
            _logger = logger;

            // Starting with no data makes the first Prepare choose ViewState.NoData.
            HasDiagnosticsData = false;
            _viewModelIsVisible = false;
        }

        /// <summary>
        /// HasDiagnosticsData is false on a fresh instance, so the first call sets NoData. A later
        /// call on an instance that already showed data keeps ShowData.
        /// </summary>
        public override void Prepare(ApplianceParameter parameter)
        {
            Guard.NotNull(parameter, nameof(parameter));

            _appliance = parameter.Appliance;

            if (HasDiagnosticsData)
            {
                State = ViewState.ShowData;
            }
            else
            {
                State = ViewState.NoData;
            }

            // Creates the connectivity object and subscribes to it. This runs after the state is
            // set, so a connection change arriving here sees a valid state.
            Prepare(_appliance);

            // The page title is the appliance name, so a null parameter or appliance fails before
            // this point through Guard.
            Title = _appliance.Name.ToString();
        }

        /// <summary>
        /// Re-reads the diagnostics model cached in the appliance's user configuration each time
        /// the view appears. With no cached model, the view keeps its current state and data.
        /// </summary>
        public override void ViewAppearing()
        {
            base.ViewAppearing();

            var diagnosticsDataSetModel = _appliance.UserConfiguration.DiagnosticsDataSetModel;
            if (diagnosticsDataSetModel != null)
            {
                // The cached model is converted into a DiagnosticsDataSet so UpdateView can handle
                // it the same way as freshly loaded data.
                var diagnosticsDataSet = new DiagnosticsDataSet();
                diagnosticsDataSet.ReadDiagnosticsDataSetModel(diagnosticsDataSetModel);
                UpdateView(false, diagnosticsDataSet);
            }
        }

        /// <summary>
        /// Updates the view with diagnostics data on pric Page load and refresh
        /// </summary>
        public void UpdateView(bool mock, DiagnosticsDataSet diagnosticsDataSet = null)
        {
            // Any exception while copying values is caught, and the view falls back to NoData.
            // With mock false and a null set, the first property read throws and ends up in that
            // fallback.
            try
            {
                // New collections are written to the fields, bypassing the setters. Bindings learn
                // of the new instances only through RaiseAllPropertiesChanged further down.
                _lastErrors = new ObservableCollection<DiagnosticsItemViewModel>();
                _serviceIndicators = new ObservableCollection<DiagnosticsItemViewModel>();
                LastErrors.Clear();
                ServiceIndicators.Clear();

                DiagnosticsDataSet diagnosticsData = null;

                if (mock)
                {
                    // With mock set, the values come from a set built by the
                    // DiagnosticsDataSet(false) constructor, and the argument is ignored.
                    diagnosticsData = new DiagnosticsDataSet(false);
                }
                else
                {
                    diagnosticsData = diagnosticsDataSet;
                }

                Comissioning = diagnosticsData.Comissioning;
                IncompleteDoorCycles = diagnosticsData.IncompleteDoorCycles;
                // The "g" format gives the general short date and time in the current culture. The
                // result is shown wrapped in parentheses.
                LastDataRequest = $"({diagnosticsData.LastDataRequest.ToString("g")})";
                OperatingHours = diagnosticsData.OperatingHours;

                // With no errors, one placeholder row with the no-error text and an empty value is
                // shown, so the list is never empty after a successful update.
                if (diagnosticsData.Errors.Count == 0)
                {
                    LastErrors.Add(new(new DiagnosticsServiceErrorDataItemModel(Strings.DiagnosticsNoError,
                        string.Empty,
                        DiagnosticsDataRepresentationType.None)));
                }
                else
                {
                    // Shows at most the first three errors in stored order. For example, five
                    // errors give rows for Errors[0], Errors[1] and Errors[2]. Two errors give two
                    // rows.
                    for (int i = 0; i < diagnosticsData.Errors.Count && i < 3; i++)
                        LastErrors.Add(new(diagnosticsData.Errors[i]));
                }

                // Each service indicator is wrapped in a DiagnosticsItemServiceViewModel through
                // an as cast to DiagnosticsDataServiceIndicatorModel.
                foreach (var diagnosticsDataItemModel in diagnosticsData.ServiceIndicators)
                    ServiceIndicators.Add(new DiagnosticsItemServiceViewModel(diagnosticsDataItemModel as DiagnosticsDataServiceIndicatorModel));

                // Notifies bindings of every property at once, including the replaced collections
                // and the copied values.
                RaiseAllPropertiesChanged();

                // Data is marked as present only after all values were copied. A later load
                // failure then reports LoadError rather than NoDataError.
                HasDiagnosticsData = true;
                State = ViewState.ShowData;
            }
            catch
            {
                HasDiagnosticsData = false;
                State = ViewState.NoData;
            }
        }

        #region functional
        /// <summary>
        /// Virtual so derived view models can extend setup. Callers of the base version always get
        /// a fresh connectivity object for the appliance and a subscription to its property
        /// changes.
        /// </summary>
        protected virtual void Prepare(IAppliance appliance)
        {
            Guard.NotNull(appliance, nameof(appliance));

            _appliance = appliance;

            _connectivity = _applianceConnectivityFactory.CreateConnectivityForAppliance(_appliance);

            // Uses an MvvmCross weak subscription, so the connectivity object holds no strong
            // reference to this view model's handler.
            _connectivity.WeakSubscribe(OnIsConnectedChanged);
        }

        /// <summary>
        /// Reacts only to IsConnected changes. It refreshes the not-in-range message and tells
        /// bindings that CanLoadDiagnosticsData may have changed.
        /// </summary>
        protected void OnIsConnectedChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IApplianceConnectivity.IsConnected))
            {
                SetErrorMessageForDeviceNotInRange();
                RaiseCanLoadDiagnosticsData();
            }
        }

        protected virtual void RaiseCanLoadDiagnosticsData()
        {
            RaisePropertyChanged(() => CanLoadDiagnosticsData);
        }

        /// <summary>
        /// Virtual entry point used by the refresh command. The base version always loads with
        /// locked set to true.
        /// </summary>
        protected virtual Task LoadDiagnosticsDataAsync()
        {
            return DoLoadDiagnosticsDataAsync(true);
        }

        /// <summary>
        /// Both branches ask the service for a fresh set and pass it on. Any exception from the
        /// service or from the success handler goes to OnDiagnosticsDataLoadError instead of
        /// escaping the task.
        /// </summary>
        private async Task DoLoadDiagnosticsDataAsync(bool locked)
        {
            try
            {
                DiagnosticsDataSet diagnosticsData = null;

                if (locked)
                {
                    // Because of ConfigureAwait(false), OnDiagnosticsDataLoaded may run on a
                    // thread other than the caller's.
                    diagnosticsData = await _diagnosticsDataService.RefreshDiagnosticsDataSet(_appliance).ConfigureAwait(false);
                    OnDiagnosticsDataLoaded(diagnosticsData);
                    return;
                }

                diagnosticsData = await _diagnosticsDataService.RefreshDiagnosticsDataSet(_appliance).ConfigureAwait(false);
                OnDiagnosticsDataLoaded(diagnosticsData);
            }
            catch (Exception ex)
            {
                OnDiagnosticsDataLoadError(ex);
            }
        }

        private void OnDiagnosticsDataLoaded(DiagnosticsDataSet diagnosticsData)
        {
            // The raw set is kept before the view is updated.
            _rawDiagnosticsData = diagnosticsData;
            UpdateView(false, _rawDiagnosticsData);
            // Clearing the message after a successful load also removes any earlier not-in-range
            // or load error text.
            ErrorMessage = null;
        }

        /// <summary>
        /// Sets the message first, then the state. If data was shown before, LoadError keeps it
        /// visible. Otherwise NoDataError keeps the empty view.
        /// </summary>
        private void OnDiagnosticsDataLoadError(Exception exception)
        {
            SetErrorFromException(exception);
            if (_hasDiagnosticsData)
            {
                State = ViewState.LoadError;
                return;
            }

            State = ViewState.NoDataError;
        }

        /// <summary>
        /// Does nothing before Prepare or after Dispose, when there is no connectivity object.
        /// Otherwise it shows the not-in-range text while disconnected and clears the message once
        /// connected.
        /// </summary>
        protected void SetErrorMessageForDeviceNotInRange()
        {
            if (_connectivity == null)
            {
                return;
            }

            if (!_connectivity.IsConnected)
            {
                ErrorMessage = Strings.DiagnosticsErrorNotinrange;
                return;
            }

            ErrorMessage = null;
        }

        protected void SetErrorFromException(Exception exception)
        {
            SetErrorMessageFromException(exception);
        }

        /// <summary>
        /// Exception types are checked in order, and the first match sets its localized message.
        /// For example, an InvalidDeviceConnectionException yields the same not-in-range text as a
        /// lost connection.
        /// </summary>
        protected void SetErrorMessageFromException(Exception exception)
        {
            // Add exceptions as they arise
            if (exception is MissingDeviceActionException)
            {
                ErrorMessage = Strings.DiagnosticsErrorNopropertiesaction;
                return;
            }
            if (exception is InvalidDeviceConnectionException)
            {
                ErrorMessage = Strings.DiagnosticsErrorNotinrange;
                return;
            }
            if (exception is IncompleteDeviceDataException)
            {
                ErrorMessage = Strings.DiagnosticsIncompleteData;
                return;
            }
            if (exception is Torvitec.App.Core.BlueConnect.Api.ErrorException)
            {
                ErrorMessage = Strings.DiagnosticsErrorLibrary;

                return;
            }

            // Any other exception type shows its own Message text unchanged.
            ErrorMessage = exception.Message; // Unknow errors
        }

        /// <summary>
        /// True for the two loading states and the two persisting states. Error, input and data
        /// states are not busy.
        /// </summary>
        public bool Busy => (_state == ViewState.Loading
                             || _state == ViewState.PersistingToModel
                             || _state == ViewState.PersistingToDevice
                             || _state == ViewState.NoDataLoading);

        /// <summary>
        /// Chooses the no-data image name from the configured customer app id. Any id not listed
        /// gets the generic name.
        /// </summary>
        public string ImageName
        {
            get
            {
                if (OemConfiguration.CustomerAppId == CustomAppId.Midazo)
                    return "ic_no_data_midazo";

                if (OemConfiguration.CustomerAppId == CustomAppId.Cynetec)
                    return "ic_no_data_cynetec";

                if (OemConfiguration.CustomerAppId == CustomAppId.Cymero)
                    return "ic_no_data_cymero";

                if (OemConfiguration.CustomerAppId == CustomAppId.Velretix)
                    return "ic_no_data_velretix";

                return "ic_no_data";
            }
        }

        /// <summary>
        /// True while no data has been shown: plain, loading or failed. The view can use it to show
        /// the no-data image instead of the values.
        /// </summary>
        public bool NoData => _state == ViewState.NoData
                              || _state == ViewState.NoDataLoading
                              || _state == ViewState.NoDataError;

        /// <summary>
        /// Returns a resource key only for the two persisting states. Every other state, including
        /// Loading, gives null.
        /// </summary>
        public string BusyLabel =>
            _state switch
            {
                ViewState.PersistingToDevice => "devicesetting_persisting_todevice",
                ViewState.PersistingToModel => "devicesetting_persisting_tomodel",
                _ => null
            };

        /// <summary>
        /// The dependent properties are raised only when SetProperty reports a real change. Setting
        /// the same state twice sends no extra notifications.
        /// </summary>
        protected ViewState State
        {
            get => _state;
            set
            {
                if (SetProperty(ref _state, value, nameof(State)))
                {
                    // Raise busy changed if the busy state has changed.
                    RaisePropertyChanged(() => Busy);
                    RaisePropertyChanged(() => BusyLabel);
                    RaisePropertyChanged(() => NoData);
                }
            }
        }

        /// <summary>
        /// Only this class sets the message. Each actual change is logged at debug level and
        /// updates HasErrorMessage.
        /// </summary>
        public string ErrorMessage
        {
            get => _errorMessage;
            private set
            {
                if (SetProperty(ref _errorMessage, value, nameof(ErrorMessage)))
                {
                    _logger.LogDebug($"Setting error message to \"{value}\"");

                    RaisePropertyChanged(() => HasErrorMessage);
                }
            }
        }

        /// <summary>
        /// False before Prepare or after Dispose, when there is no connectivity object, and false
        /// while disconnected.
        /// </summary>
        public bool CanLoadDiagnosticsData => _connectivity?.IsConnected ?? false;

        /// <summary>
        /// A null message means no error. An empty string would still count as an error message.
        /// </summary>
        public bool HasErrorMessage => ErrorMessage != null;

        /// <summary>
        /// Retrieves a new set of diagnostics data from the device and refreshes the view with the new data.
        /// </summary>
        public ICommand TriggerRefreshDiagnosticsDataCommand => _triggerRefreshDiagnosticsData
            ?? (_triggerRefreshDiagnosticsData = new MvxCommand(TriggerRefreshDiagnosticsData));

        /// <summary>
        /// Performs navigation to DiagnosticsData Page.
        /// </summary>
        public ICommand ShowExtendedDiagnosticsData => _showExtendedDiagnosticsData
            ?? (_showExtendedDiagnosticsData = new MvxAsyncCommand(TriggerShowExtendedDiagnosticsData));

        /// <summary>
        /// Created on first read and then reused, like the other commands of this class.
        /// </summary>
        public ICommand TriggerShowDeviceLogListCommand => _triggerShowDeviceLogListCommand
            ?? (_triggerShowDeviceLogListCommand = new MvxAsyncCommand(TriggerShowDeviceLogList));

        public ICommand NavigateToSupportCommand => _showSupportCommand
                    ?? (_showSupportCommand = new MvxCommand(TriggerShowSupport));

        public ICommand CloseCommand
            => _closeCommand
            ?? (_closeCommand = new MvxAsyncCommand(TriggerClose));

        /// <summary>
        /// Chooses the loading state from whether data is already shown. For example, on a page
        /// already showing data the state becomes Loading, and Busy turns true while the old values
        /// stay bound.
        /// </summary>
        private void TriggerRefreshDiagnosticsData()
        {
            if (_hasDiagnosticsData)
            {
                State = ViewState.Loading;
            }
            else
            {
                State = ViewState.NoDataLoading;
            }

            // The load is started without awaiting it. Its own catch handles failures and sets the
            // error state.
            LoadDiagnosticsDataAsync().InterceptFailures();
        }

        private void TriggerShowSupport()
            => _navigationService.Navigate<SupportRequestViewModel>();

        /// <summary>
        /// The extended diagnostics page gets a new parameter wrapping the same appliance.
        /// </summary>
        private async Task TriggerShowExtendedDiagnosticsData()
        {
            var navigationParameter = new ApplianceParameter(_appliance);

            await _navigationService.Navigate<ExtendedDiagnosticsDataViewModel, ApplianceParameter>(navigationParameter)
                .ConfigureAwait(false);
        }

        private async Task TriggerShowDeviceLogList()
        {
            var navigationParameter = new ApplianceParameter(_appliance);

            await _navigationService
                .Navigate<DeviceLogItemListViewModel, ApplianceParameter>(navigationParameter)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Occurs if the user has navigated to this view.
        /// </summary>
        public void OnViewVisibleChanged(bool isVisible)
        {
            // Only stores the flag given by the caller.
            _viewModelIsVisible = isVisible;
        }

        #endregion

        #region properties

        public bool HasDiagnosticsData
        {
            get => _hasDiagnosticsData;
            // Only UpdateView and the constructor change this flag. It decides between Loading and
            // NoDataLoading, and between LoadError and NoDataError.
            private set => SetProperty(ref _hasDiagnosticsData, value, nameof(HasDiagnosticsData));
        }

        public DateTime Comissioning
        {
            get => _comissioning;
            set => SetProperty(ref _comissioning, value, nameof(Comissioning));
        }

        public string LastDataRequest
        {
            get => _lastDataRequest;
            set => SetProperty(ref _lastDataRequest, value, nameof(LastDataRequest));
        }

        public string OperatingHours
        {
            get => _operatingHours;
            set => SetProperty(ref _operatingHours, value, nameof(OperatingHours));
        }

        public long IncompleteDoorCycles
        {
            get => _incompleteDoorCycles;
            set => SetProperty(ref _incompleteDoorCycles, value, nameof(IncompleteDoorCycles));
        }

        public long CompleteDoorCycles
        {
            get => _completeDoorCycles;
            set => SetProperty(ref _completeDoorCycles, value, nameof(CompleteDoorCycles));
        }

        public long FactoryResetCounter
        {
            get => _factoryResetCounter;
            set => SetProperty(ref _factoryResetCounter, value, nameof(FactoryResetCounter));
        }

        public DateTime LastFactoryReset
        {
            get => _lastFactoryReset;
            set => SetProperty(ref _lastFactoryReset, value, nameof(LastFactoryReset));
        }

        public ObservableCollection<DiagnosticsItemViewModel> LastLearningTrips
        {
            get => _lastLearningTrips;
            set => SetProperty(ref _lastLearningTrips, value, nameof(LastLearningTrips));
        }

        public ObservableCollection<DiagnosticsItemViewModel> LastRides
        {
            get => _lastRides;
            set => SetProperty(ref _lastRides, value, nameof(LastRides));
        }

        public ObservableCollection<DiagnosticsItemViewModel> LastErrors
        {
            get => _lastErrors;
            set
            {
                SetProperty(ref _lastErrors, value, nameof(LastErrors));
                RaisePropertyChanged(nameof(LastErrors));
            }
        }

        public ObservableCollection<DiagnosticsItemViewModel> ServiceIndicators
        {
            get => _serviceIndicators;
            set => SetProperty(ref _serviceIndicators, value, nameof(ServiceIndicators));
        }
        
        #endregion

        private Task TriggerClose()
        {
            return _navigationService.PopTo(typeof(ApplianceListViewModel), null, true);
        }

        /// <summary>
        /// Disposes the connectivity object and clears the field.
        /// SetErrorMessageForDeviceNotInRange then returns early, and CanLoadDiagnosticsData
        /// reports false.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _connectivity?.Dispose();
            _connectivity = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// The states group into busy ones (Loading, NoDataLoading, the two persisting states) and
        /// no-data ones (NoData, NoDataLoading, NoDataError). NoDataLoading belongs to both.
        /// </summary>
        protected enum ViewState
        {
            Loading,
            AcceptingInput,
            PersistingToDevice,
            PersistingToModel,
            LoadError,
            NoDataError,
            PersistError,
            NoDataLoading,
            NoData,
            ShowData,
        }
    }

}
