/*
 * Runs a diagnostics page for one appliance. Prepare takes the appliance from the navigation
 * parameter, creates its connectivity and weakly subscribes to its property changes. ViewAppearing
 * then shows any data set already stored in the appliance's user configuration. A fresh data set
 * is requested from the diagnostics data service when the connectivity reports IsConnected and
 * nothing has been loaded yet, or when the refresh command runs. UpdateView copies that set into
 * bindable properties and item collections, and the shared ViewState field drives Busy, BusyLabel
 * and NoData, while ErrorMessage holds the text for connection and load failures.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.DiagnosticModels;
using Torvitec.BleApp.Core.Models.Connectivity;
using TaskExtensions = Torvitec.Core.Threading.Tasks.TaskExtensions;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using MvvmCross.WeakSubscription;
using Torvitec.BleApp.Core.Services;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.BlueConnect.Api;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.App.Core.Models.DiagnosticModels;
using Torvitec.App.Core.Navigation;
using Torvitec.BleApp.Core.Models.DiagnosticData;
using Torvitec.BleApp.Core.ViewModels.DiagnosticsData;
using Torvitec.BleApp.Core.Configurations;

namespace Torvitec.BleApp.Core.ViewModels
{
    /// <summary>
    /// Page view model whose screen state is a single ViewState value; each change through State
    /// also notifies the derived Busy, BusyLabel and NoData flags so the view re-evaluates them
    /// together.
    /// </summary>
    public class BasicDiagnosticsDataViewModel : PageViewModel<ApplianceParameter>
    {
        readonly IMvxExtendedNavigationService _navigationService;
        private readonly IDiagnosticsDataService _diagnosticsDataService;

        private readonly IShare _shareService;
        private readonly IDataAnalysisService _dataAnalysisService;



        #region Commands
        private ICommand? _triggerRefreshDiagnosticsData = null;
        private ICommand? _showExtendedDiagnosticsData = null;
        private ICommand? _showSupportCommand = null;
        private ICommand? _shareDataAnalysisCommand = null;
        #endregion
        #region Injected services

        protected readonly ILogger _logger;

        #endregion

        #region State and lifecycle


        /// <summary>
        /// Gets the appliance currently used in diagnostics.
        /// </summary>
        protected IAppliance Appliance => _appliance;

        /// <summary>
        /// Screen states: Busy is true for Loading, PersistingToModel, PersistingToDevice and
        /// NoDataLoading, and NoData is true for NoData, NoDataLoading and NoDataError.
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
            ShowData
        }

        /// <summary>
        /// Starts as Loading, so Busy reads true until Prepare switches to NoData or ShowData.
        /// </summary>
        protected ViewState _state = ViewState.Loading;

        #endregion
        #region fields
        private DateTime _comissioning;
        private string? _lastDataRequest;
        private string? _operatingHours;
        private uint _doorCyclesTotal;
        private uint _incompleteDoorCycles;
        private uint _completeDoorCycles;
        private uint _factoryResetCounter;
        private DateTime _lastFactoryReset;
        protected string? _errorMessage = null;
        private bool _hasDiagnosticsData;
        /// <summary>
        /// Last set returned by the diagnostics data service; while it is null, a change to
        /// connected starts an automatic load. A set shown from the stored user configuration does
        /// not fill it.
        /// </summary>
        private DiagnosticsDataSet? _rawDiagnosticsData;
        private ObservableCollection<DiagnosticsItemViewModel>? _lastLearningTrips;
        private ObservableCollection<DiagnosticsItemViewModel>? _lastRides;
        private ObservableCollection<DiagnosticsItemViewModel>? _lastErrors;
        /// <summary>
        /// Backing field for DiagnosticsServiceIndicators, filled by UpdateView with one service
        /// item per indicator of the data set.
        /// </summary>
        private ObservableCollection<DiagnosticsItemViewModel>? _diagnosticsDataHints;
        #endregion


        /// <summary>
        /// Dieser ViewModel wird verwendet, wenn man kein vollständiges Diagnosemodul zur Verfügung hat, aber trotzdem Infos anzeigen möchte. Z.Bsp. für
        /// satzartige Antrieb. Es werden nur die Infos angezeigt, die auch wirklich ausgelesen werden können.
        /// </summary>
        public BasicDiagnosticsDataViewModel(IMvxExtendedNavigationService mvxNavigationService, IDiagnosticsDataService diagnosticsDataService, IKeyChainService keyChainService, ILogger logger, IApplianceConnectivityFactory applianceConnectivityFactory, IDeviceScannerService deviceScannerService, IDataAnalysisService dataAnalysisService, IShare shareService)
        {
            Guard.NotNull(mvxNavigationService, nameof(mvxNavigationService));
            Guard.NotNull(diagnosticsDataService, nameof(diagnosticsDataService));
            Guard.NotNull(keyChainService, nameof(keyChainService));
            Guard.NotNull(deviceScannerService, nameof(deviceScannerService));
            Guard.NotNull(logger, nameof(logger));
            Guard.NotNull(applianceConnectivityFactory, nameof(applianceConnectivityFactory));
            Guard.NotNull(dataAnalysisService, nameof(dataAnalysisService));
            Guard.NotNull(shareService, nameof(shareService));

            _navigationService = mvxNavigationService;
            _diagnosticsDataService = diagnosticsDataService;
            _keyChainService = keyChainService;
            _deviceScannerService = deviceScannerService;
            _applianceConnectivityFactory = applianceConnectivityFactory;
            _logger = logger;
            _dataAnalysisService = dataAnalysisService;
            _shareService = shareService;

            // Starting without data makes the first Prepare choose NoData instead of ShowData.
            HasDiagnosticsData = false;
            Title = Strings.DiagnosticsTitle;
        }

        /// <summary>
        /// Sets the initial state before calling the virtual overload, which creates the
        /// connectivity; the overload assigns _appliance again, so overrides receive the same
        /// appliance.
        /// </summary>
        public override void Prepare(ApplianceParameter parameter)
        {
            Guard.NotNull(parameter, "parameter");
            _appliance = parameter.Appliance;

            if (HasDiagnosticsData)
            {
                State = ViewState.ShowData;
            }
            else
            {
                State = ViewState.NoData;
            }

            Prepare(_appliance);
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            // Show the diagnostics data stored with the appliance's user configuration, if any.
            DiagnosticsDataSetModel dataSetModel = _appliance.UserConfiguration.DiagnosticsDataSetModel!;
            if (dataSetModel != null)
            {
                // Converts the stored model into a data set and shows it; UpdateView sets
                // HasDiagnosticsData and ShowData, but _rawDiagnosticsData stays null, so a later
                // connection still triggers a service load.
                DiagnosticsDataSet dataSet = new DiagnosticsDataSet();
                dataSet.ReadDiagnosticsDataSetModel(dataSetModel);
                UpdateView(false, dataSet);
            }

        }

        /// <summary>
        /// Rebuilds the displayed data either from a mock set built with DiagnosticsDataSet(false)
        /// or from the given set. Only Comissioning, IncompleteDoorCycles, LastDataRequest and
        /// OperatingHours are copied from the set, and the remaining basic properties keep their
        /// values. Both item collections are replaced on each call.
        /// </summary>
        public void UpdateView(bool mock, DiagnosticsDataSet? diagnosticsDataSet = null)
        {
            // New collection instances are written to the fields directly, bypassing the setters,
            // so the view only learns of them through RaiseAllPropertiesChanged further down.
            _lastErrors = new ObservableCollection<DiagnosticsItemViewModel>();
            _diagnosticsDataHints = new ObservableCollection<DiagnosticsItemViewModel>();
            LastErrors.Clear();
            DiagnosticsServiceIndicators.Clear();

            DiagnosticsDataSet dataSet = null;
            if (mock)
            {
                dataSet = new DiagnosticsDataSet(false);
            }
            else
            {
                dataSet = diagnosticsDataSet;
            }

            Comissioning = dataSet.Comissioning;
            IncompleteDoorCycles = dataSet.IncompleteDoorCycles;
            // Formats with the current culture's general short date and time pattern and wraps the
            // result in parentheses.
            LastDataRequest = "(" + dataSet.LastDataRequest.ToString("g") + ")";
            OperatingHours = dataSet.OperatingHours;

            // An empty error list still yields one row, a "no error" placeholder with an empty
            // detail text.
            if (dataSet.Errors.Count == 0)
            {
                LastErrors.Add(new DiagnosticsItemViewModel(new DiagnosticsServiceErrorDataItemModel(Strings.DiagnosticsNoError, string.Empty, DiagnosticsDataRepresentationType.StandardInfoW)));
            }
            else
            {
                // Shows at most the first three errors; with five errors only indexes 0, 1 and 2
                // are added.
                for (int i = 0; i < dataSet.Errors.Count && i < 3; i++)
                {
                    LastErrors.Add(new DiagnosticsItemViewModel(dataSet.Errors[i]));
                }
            }

            foreach (BaseDiagnosticsDataItemModel item in dataSet.ServiceIndicators)
            {
                DiagnosticsServiceIndicators.Add(new DiagnosticsItemServiceViewModel(item as DiagnosticsDataServiceIndicatorModel));
            }

            // Raised after both collections are filled, so bindings pick up the new instances and
            // all copied values in one pass.
            RaiseAllPropertiesChanged();

            // Once data has been shown, later refreshes use Loading instead of NoDataLoading, and
            // later failures use LoadError instead of NoDataError.
            HasDiagnosticsData = true;
            State = ViewState.ShowData;
        }


        /// <summary>
        /// Creates a new connectivity for the appliance and subscribes weakly, so the subscription
        /// alone does not keep this view model alive.
        /// </summary>
        protected virtual void Prepare(IAppliance appliance)
        {
            Guard.NotNull(appliance, "appliance");

            _appliance = appliance;

            _connectivity = _applianceConnectivityFactory.CreateConnectivityForAppliance(_appliance);
            _connectivity.WeakSubscribe(OnIsConnectedChanged);
        }

        /// <summary>
        /// Reacts only to IsConnected changes. It updates the not-in-range message and
        /// CanLoadDiagnosticsData, and when connected with no service data loaded yet it starts a
        /// load without awaiting it, with failures handled by InterceptFailures.
        /// </summary>
        protected void OnIsConnectedChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IApplianceConnectivity.IsConnected))
            {
                SetErrorMessageForDeviceNotInRange();
                RaiseCanLoadDiagnosticsData();

                // Hint: Check if the diagnostics data could be potentially loaded now.
                if (_rawDiagnosticsData == null)
                {
                    if (_connectivity?.IsConnected ?? false)
                    {

                        LoadDiagnosticsDataAsync().InterceptFailures();
                    }
                }
            }
        }

        protected virtual void RaiseCanLoadDiagnosticsData()
        {
            RaisePropertyChanged(() => CanLoadDiagnosticsData);
        }

        /// <summary>
        /// Overridable entry point for loading; every caller in this class goes through it rather
        /// than through DoLoadDiagnosticsDataAsync.
        /// </summary>
        protected virtual Task LoadDiagnosticsDataAsync()
        {
            // The default is to do the global busy indication
            return DoLoadDiagnosticsDataAsync(true);
        }

        /// <summary>
        /// Awaits the service refresh with ConfigureAwait(false), so the continuation is not forced
        /// back onto the captured context. Any exception thrown by the service or while updating
        /// the view is caught and routed to OnDiagnosticsDataLoadError.
        /// </summary>
        private async Task DoLoadDiagnosticsDataAsync(bool locked)
        {
            try
            {
                DiagnosticsDataSet? diagnosticsDataSet = null;
                if (locked)
                {
                    diagnosticsDataSet = await _diagnosticsDataService.RefreshDiagnosticsDataSet(_appliance).ConfigureAwait(false);
                    OnDiagnosticsDataLoaded(diagnosticsDataSet);
                }
                else
                {
                    diagnosticsDataSet = await _diagnosticsDataService.RefreshDiagnosticsDataSet(_appliance).ConfigureAwait(false);
                    OnDiagnosticsDataLoaded(diagnosticsDataSet);
                }
            }
            catch (Exception e)
            {
                OnDiagnosticsDataLoadError(e);
            }
        }

        /// <summary>
        /// Storing the set stops further connection changes from reloading. The error message is
        /// cleared after the view update, replacing any not-in-range text shown before.
        /// </summary>
        private void OnDiagnosticsDataLoaded(DiagnosticsDataSet? diagnosticsData)
        {
            _rawDiagnosticsData = diagnosticsData;
            UpdateView(false, _rawDiagnosticsData);
            ErrorMessage = null;
        }

        /// <summary>
        /// Sets the error text first, then picks the state: with data already shown, LoadError
        /// keeps that data visible (NoData false); without data, NoDataError keeps the no-data
        /// view.
        /// </summary>
        private void OnDiagnosticsDataLoadError(Exception exception)
        {
            SetErrorFromException(exception);
            if (_hasDiagnosticsData)
            {
                State = ViewState.LoadError;
            }
            else
            {
                State = ViewState.NoDataError;
            }
        }


        /// <summary>
        /// Without a connectivity, ErrorMessage is left unchanged; otherwise it is set while
        /// disconnected and cleared while connected.
        /// </summary>
        protected void SetErrorMessageForDeviceNotInRange()
        {
            if (_connectivity == null)
            {
                // there is nothing to check without a connectivity
                return;
            }

            if (!_connectivity.IsConnected)
            {
                ErrorMessage = Strings.DiagnosticsErrorNotinrange;
            }
            else
            {
                ErrorMessage = null;
            }
        }

        protected void SetErrorFromException(Exception exception)
        {
            SetErrorMessageFromException(exception);
        }


        /// <summary>
        /// Known exception types map to fixed localized texts, and the first matching check wins;
        /// any other exception shows its own Message.
        /// </summary>
        protected void SetErrorMessageFromException(Exception exception)
        {
            if (exception is MissingDeviceActionException)
            {
                ErrorMessage = Strings.DiagnosticsErrorNopropertiesaction;
            }
            else if (exception is InvalidDeviceConnectionException)
            {
                ErrorMessage = Strings.DiagnosticsErrorNotinrange;
            }
            else if (exception is IncompleteDeviceDataException)
            {
                ErrorMessage = Strings.DiagnosticsIncompleteData;
            }
            else if (exception is ErrorException)
            {
                ErrorMessage = Strings.DiagnosticsErrorLibrary;
            }
            else
            {
                ErrorMessage = exception.Message;
            }
        }

        public bool Busy =>
            _state == ViewState.Loading
            || _state == ViewState.PersistingToModel
            || _state == ViewState.PersistingToDevice
            || _state == ViewState.NoDataLoading;

        /// <summary>
        /// Picks the no-data image resource name for the configured customer app id and falls back
        /// to "ic_no_data" for any id not listed.
        /// </summary>
        public string ImageName
        {
            get
            {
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

        public bool NoData => _state == ViewState.NoData || _state == ViewState.NoDataLoading || _state == ViewState.NoDataError;

        /// <summary>
        /// Only the two persisting states yield a label key; Loading and NoDataLoading are busy
        /// with a null label.
        /// </summary>
        public string? BusyLabel =>
         _state switch
         {
             ViewState.PersistingToDevice => "devicesetting_persisting_todevice",
             ViewState.PersistingToModel => "devicesetting_persisting_tomodel",
             _ => null,
         };

        /// <summary>
        /// SetProperty reports whether the value changed, so the derived flags are notified only on
        /// a real transition; assigning the current state raises nothing.
        /// </summary>
        protected ViewState State
        {
            get => _state;
            set
            {
                if (SetProperty(ref _state, value))
                {
                    RaisePropertyChanged(() => Busy);
                    RaisePropertyChanged(() => BusyLabel);
                    RaisePropertyChanged(() => NoData);
                }
            }
        }

        /// <summary>
        /// Settable only inside this class. The message is logged and HasErrorMessage is notified
        /// only when the value actually changes.
        /// </summary>
        public string? ErrorMessage
        {
            get => _errorMessage;
            private set
            {
                if (SetProperty(ref _errorMessage, value))
                {
                    _logger.LogDebug("Setting error message to \"" + value + "\"");

                    RaisePropertyChanged(() => HasErrorMessage);
                }
            }
        }

        /// <summary>
        /// False until Prepare has created a connectivity.
        /// </summary>
        public bool CanLoadDiagnosticsData => _connectivity?.IsConnected ?? false;

        public bool HasErrorMessage => ErrorMessage != null;

        /// <summary>
        /// Commands are created on first access and cached, so bindings always get the same
        /// instance.
        /// </summary>
        public ICommand TriggerRefreshDiagnosticsDataCommand => _triggerRefreshDiagnosticsData ?? (_triggerRefreshDiagnosticsData = new MvxCommand(TriggerRefreshDiagnosticsData));

        public ICommand ShowExtendedDiagnosticsData => _showExtendedDiagnosticsData ?? (_showExtendedDiagnosticsData = new MvxAsyncCommand(TriggerShowExtendedDiagnosticsData));

        public ICommand NavigateToSupportCommand => _showSupportCommand ?? (_showSupportCommand = new MvxCommand(TriggerShowSupport));

        /// <summary>
        /// Shows the busy state that matches whether data is already displayed, then loads without
        /// awaiting. Success ends in ShowData through UpdateView, and failure ends in LoadError or
        /// NoDataError.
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

            LoadDiagnosticsDataAsync().InterceptFailures();
        }

        private void TriggerShowSupport()
        {
            _navigationService.Navigate<SupportRequestViewModel>();
        }

        /// <summary>
        /// Passes the same appliance on to the extended diagnostics page in a new parameter.
        /// </summary>
        private async Task TriggerShowExtendedDiagnosticsData()
        {
            ApplianceParameter parameter = new ApplianceParameter(_appliance);
            await _navigationService.Navigate<ExtendedDiagnosticsDataViewModel, ApplianceParameter>(parameter).ConfigureAwait(false);
        }

        public bool HasDiagnosticsData
        {
            get => _hasDiagnosticsData;
            // Written only by the constructor and UpdateView; it picks the busy and error states
            // used by refresh and load failures.
            private set => SetProperty(ref _hasDiagnosticsData, value);
        }

        #region Basic diagnostics

        public DateTime Comissioning
        {
            get => _comissioning;
            set => SetProperty(ref _comissioning, value);
        }

        public string? LastDataRequest
        {
            get => _lastDataRequest;
            set => SetProperty(ref _lastDataRequest, value);
        }

        public string? OperatingHours
        {
            get => _operatingHours;
            set => SetProperty(ref _operatingHours, value);
        }

        public uint IncompleteDoorCycles
        {
            get => _incompleteDoorCycles;
            set => SetProperty(ref _incompleteDoorCycles, value);
        }

        public uint CompleteDoorCycles
        {
            get => _completeDoorCycles;
            set => SetProperty(ref _completeDoorCycles, value);
        }

        public uint FactoryResetCounter
        {
            get => _factoryResetCounter;
            set => SetProperty(ref _factoryResetCounter, value);
        }

        public DateTime LastFactoryReset
        {
            get => _lastFactoryReset;
            set => SetProperty(ref _lastFactoryReset, value);
        }
        #endregion

        public ObservableCollection<DiagnosticsItemViewModel>? LastLearningTrips
        {
            get => _lastLearningTrips;
            set => SetProperty(ref _lastLearningTrips, value);
        }
        public ObservableCollection<DiagnosticsItemViewModel>? LastRides
        {
            get => _lastRides;
            set => SetProperty(ref _lastRides, value);
        }
        /// <summary>
        /// Notifies LastErrors a second time on every assignment, because the extra
        /// RaisePropertyChanged runs whatever SetProperty returns.
        /// </summary>
        public ObservableCollection<DiagnosticsItemViewModel>? LastErrors
        {
            get => _lastErrors;
            set
            {
                SetProperty(ref _lastErrors, value);
                RaisePropertyChanged("LastErrors");
            }
        }
        public ObservableCollection<DiagnosticsItemViewModel>? DiagnosticsServiceIndicators
        {
            get => _diagnosticsDataHints;
            set => SetProperty(ref _diagnosticsDataHints, value);
        }
        #region Members
        /// <summary>
        /// Set by Prepare; ViewAppearing, the loads and navigation dereference it, so Prepare must
        /// run before them.
        /// </summary>
        protected IAppliance _appliance;
        /// <summary>
        /// Null until the Prepare overload runs, which is why every reader checks it for null
        /// first.
        /// </summary>
        protected IApplianceConnectivity? _connectivity;
        protected readonly IKeyChainService _keyChainService;
        protected readonly IApplianceConnectivityFactory _applianceConnectivityFactory;
        protected readonly IDeviceScannerService _deviceScannerService;

        #endregion
    }
}
