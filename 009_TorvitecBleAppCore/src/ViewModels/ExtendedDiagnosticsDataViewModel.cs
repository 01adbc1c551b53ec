/*
 * Drives a page that shows an appliance's diagnostics data, either restored from the copy saved in
 * its user configuration or refreshed through the diagnostics service. Prepare takes the appliance
 * from the navigation parameter, creates a connectivity object for it and subscribes weakly to its
 * property changes. ViewAppearing shows the saved copy. A connection change on a page with no
 * loaded result, or the refresh command, asks the service for a new data set, which UpdateView
 * copies into bindable properties and collections. The private ViewState derives Busy, BusyLabel
 * and NoData, while ErrorMessage carries load failures or a device-out-of-range message.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Torvitec.App.Core.BlueConnect.Api;
using Torvitec.App.Core.Commands;
using Torvitec.App.Core.DiagnosticModels;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Models.DiagnosticModels;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.Services;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Exceptions;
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
using Strings = Torvitec.BleApp.Core.Strings;

namespace Torvitec.BleApp.Core.ViewModels
{
    /// <summary>
    /// The generic parameter is the navigation parameter type received by Prepare, which must carry
    /// the appliance.
    /// </summary>
    public class ExtendedDiagnosticsDataViewModel : PageViewModel<ApplianceParameter>
    {
        private readonly IMvxExtendedNavigationService _navigationService;
        private readonly IDiagnosticsDataService _diagnosticsDataService;
        protected readonly ILogger _logger;
        protected readonly IKeyChainService _keyChainService;
        protected readonly IApplianceConnectivityFactory _applianceConnectivityFactory;
        protected readonly IDeviceScannerService _deviceScannerService;
        /// <summary>
        /// Change this only through State so that Busy, BusyLabel and NoData are re-raised; writing
        /// the field directly leaves bindings stale.
        /// </summary>
        protected ViewState _state;
        private DateTime _comissioning;
        private string _lastDataRequest;
        private string _operatingHours;
        private uint _doorCyclesTotal;
        private uint _incompleteDoorCycles;
        private uint _completeDoorCycles;
        private uint _factoryResetCounter;
        private string _lastFactoryReset;
        protected string _errorMessage;
        /// <summary>
        /// Set to true only by UpdateView and never reset here; refresh, error handling and Prepare
        /// use it to choose between the data-present and no-data states.
        /// </summary>
        private bool _hasDiagnosticsData;
        /// <summary>
        /// Set only by a successful service load; while it is null, each change of IsConnected to
        /// connected starts an automatic load.
        /// </summary>
        private DiagnosticsDataSet _rawDiagnosticsData;
        private ObservableCollection<DiagnosticsItemViewModel> _lastLearningTrips;
        private ObservableCollection<DiagnosticsItemViewModel> _lastRides;
        private ObservableCollection<DiagnosticsItemViewModel> _lastErrors;
        private ObservableCollection<DiagnosticsItemViewModel> _diagnosticsDataHints;
        protected DiagnosticsDataSet _diagnosticsDataSet;
        protected IAppliance _appliance;
        protected IApplianceConnectivity _connectivity;
        
        protected IAppliance Appliance => _appliance;

        public ExtendedDiagnosticsDataViewModel(
            IMvxExtendedNavigationService mvxNavigationService,
            IDiagnosticsDataService diagnosticsDataService,
            IKeyChainService keyChainService,
            ILogger logger,
            IApplianceConnectivityFactory applianceConnectivityFactory,
            IDeviceScannerService deviceScannerService
        )
        {
            Guard.NotNull(mvxNavigationService, nameof(mvxNavigationService));
            Guard.NotNull(diagnosticsDataService, nameof(diagnosticsDataService));
            Guard.NotNull(keyChainService, nameof(keyChainService));
            Guard.NotNull(deviceScannerService, nameof(deviceScannerService));
            Guard.NotNull(logger, nameof(logger));
            Guard.NotNull(applianceConnectivityFactory, nameof(applianceConnectivityFactory));


            _navigationService = mvxNavigationService;
            _diagnosticsDataService = diagnosticsDataService;
            _keyChainService = keyChainService;
            _deviceScannerService = deviceScannerService;
            _applianceConnectivityFactory = applianceConnectivityFactory;
            _logger = logger;

            _hasDiagnosticsData = false;

            Title = Strings.DiagnosticsExtendedTitle;
        }

        public override void Prepare(ApplianceParameter parameter)
        {
            Guard.NotNull(parameter, nameof(parameter));
            _appliance = parameter.Appliance;

            // On a new instance the flag is still false, so a freshly prepared page starts in
            // NoData.
            if (_hasDiagnosticsData)
                State = ViewState.ShowData;
            else
                State = ViewState.NoData;

            // The virtual overload does the connectivity setup, so subclasses can override it
            // without changing how the parameter is unpacked.
            Prepare(_appliance);
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // Requires Prepare to have run first, because _appliance and its UserConfiguration are
            // dereferenced without a null check.
            var diagnosticsDataSetModel = _appliance.UserConfiguration.DiagnosticsDataSetModel;

            if (diagnosticsDataSetModel != null)
            {
                // The saved model is converted and shown without setting _rawDiagnosticsData, so a
                // later connection still triggers a device load.
                var d = new DiagnosticsDataSet();
                d.ReadDiagnosticsDataSetModel(diagnosticsDataSetModel);
                UpdateView(false, d);
            }
        }

        /// <summary>
        /// With mock true the argument is ignored and a DiagnosticsDataSet built with false is
        /// shown; otherwise diagnosticsDataSet must be non-null because its members are read
        /// directly.
        /// </summary>
        public void UpdateView(bool mock, DiagnosticsDataSet diagnosticsDataSet = null)
        {
            // The backing fields get new collections without the setters, so bindings learn about
            // the new instances only through RaiseAllPropertiesChanged at the end.
            _lastErrors = new ObservableCollection<DiagnosticsItemViewModel>();
            _lastLearningTrips = new ObservableCollection<DiagnosticsItemViewModel>();
            
            LastErrors.Clear();
            LastLearningTrips.Clear();
            
            DiagnosticsDataSet d;

            if (mock)
            {
                d = new DiagnosticsDataSet(false);
            }
            else
            {
                d = diagnosticsDataSet;
            }

            // The "g" format gives the culture's general short date and time, wrapped in
            // parentheses for display.
            this.LastDataRequest = $"({d.LastDataRequest:g})";
            this.Comissioning = d.Comissioning;
            this.CompleteDoorCycles = d.CompleteDoorCycles;
            this.IncompleteDoorCycles = d.IncompleteDoorCycles;
            this.FactoryResetCounter = d.FactoryResetCounter;
            this.LastFactoryReset = d.LastFactoryReset.ToString("g");

            // An empty error list is shown as one placeholder entry with the no-error text, so the
            // list never renders empty.
            if (d.Errors.Count == 0)
                LastErrors.Add(
                    new DiagnosticsItemViewModel(new DiagnosticsServiceErrorDataItemModel(Strings.DiagnosticsNoError,
                        string.Empty, DiagnosticsDataRepresentationType.None))
                );
            else
            {
                foreach (var item in d.Errors)
                {
                    LastErrors.Add(new DiagnosticsItemViewModel(item));
                }
            }

            foreach (var item in d.LastLearningTrips)
            {
                LastLearningTrips.Add(new DiagnosticsItemViewModel(item));
            }

            // Notification comes before the flag and state change, so the new collections and
            // values are bound by the time ShowData hides any loading or no-data view.
            RaiseAllPropertiesChanged();
            _hasDiagnosticsData = true;
            State = ViewState.ShowData;
        }

        protected virtual void Prepare(IAppliance appliance)
        {
            Guard.NotNull(appliance, nameof(appliance));

            _appliance = appliance;
            // The connectivity object is owned by this view model and released in Dispose.
            _connectivity = _applianceConnectivityFactory.CreateConnectivityForAppliance(_appliance);

            // A weak subscription lets the connectivity object raise events without keeping this
            // view model alive.
            _connectivity.WeakSubscribe(OnIsConnectedChanged);
        }

        /// <summary>
        /// Only IsConnected changes matter; other property notifications from the connectivity
        /// object are ignored.
        /// </summary>
        protected void OnIsConnectedChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IApplianceConnectivity.IsConnected))
            {
                SetErrorMessageForDeviceNotInRange();

                // Bound controls re-read CanLoadDiagnosticsData, which follows the new connection
                // state.
                RaiseCanLoadDiagnosticsData();

                // A disconnect only updates the message and CanLoadDiagnosticsData; a connect
                // loads automatically only when there is no successful load result yet.
                if (_rawDiagnosticsData == null)
                {
                    if (_connectivity?.IsConnected ?? false)
                    {
                        // The task is not awaited, and DoLoadDiagnosticsDataAsync already catches
                        // its own exceptions.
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
        /// Virtual so subclasses can change how a load is started; the refresh command and the
        /// connection handler both call it.
        /// </summary>
        protected virtual Task LoadDiagnosticsDataAsync()
        {
            return DoLoadDiagnosticsDataAsync(true);
        }

        /// <summary>
        /// Awaits the service refresh for the current appliance and hands either the result or the
        /// thrown exception to the matching handler.
        /// </summary>
        private async Task DoLoadDiagnosticsDataAsync(bool locked)
        {
            try
            {
                if (locked)
                {
                    OnDiagnosticsDataLoaded(await _diagnosticsDataService.RefreshDiagnosticsDataSet(_appliance)
                        .ConfigureAwait(false));
                }
                else
                {
                    OnDiagnosticsDataLoaded(await _diagnosticsDataService.RefreshDiagnosticsDataSet(_appliance)
                        .ConfigureAwait(false));
                }
            }
            catch (Exception e)
            {
                // Any exception is caught here, including one thrown while UpdateView applies the
                // result, and becomes an error message and state.
                OnDiagnosticsDataLoadError(e);
            }
        }

        private void OnDiagnosticsDataLoaded(DiagnosticsDataSet diagnosticsData)
        {
            _rawDiagnosticsData = diagnosticsData;
            UpdateView(false, _rawDiagnosticsData);
            // Cleared after the view updates, so an earlier not-in-range or load error disappears
            // once data arrives.
            ErrorMessage = null;
        }

        private void OnDiagnosticsDataLoadError(Exception exception)
        {
            SetErrorFromException(exception);
            // With data already on screen, LoadError keeps it visible; otherwise NoDataError keeps
            // NoData true.
            if (_hasDiagnosticsData)
                State = ViewState.LoadError;

            else 
                State = ViewState.NoDataError;
        }

        protected void SetErrorMessageForDeviceNotInRange()
        {
            // Before Prepare or after Dispose there is no connectivity, and the current message is
            // left unchanged.
            if (_connectivity == null)
            {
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
        /// The type checks run in order and the first match wins; any other exception shows its own
        /// Message, and a null argument fails every check and throws at Message.
        /// </summary>
        protected void SetErrorMessageFromException(Exception exception)
        {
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
            if (exception is ErrorException)
            {
                ErrorMessage = Strings.DiagnosticsErrorLibrary;
                return;
            }
            ErrorMessage = exception.Message;
        }

        /// <summary>
        /// True for the two loading states and both persisting states, so a refresh started from
        /// either the data or no-data view shows as busy.
        /// </summary>
        public bool Busy => _state == ViewState.Loading ||
                            _state == ViewState.PersistingToModel ||
                            _state == ViewState.PersistingToDevice ||
                            _state == ViewState.NoDataLoading;

        /// <summary>
        /// Chooses the no-data image resource for the configured customer app id, and falls back to
        /// the generic name for any other id.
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
                
                else
                    return "ic_no_data";
            }
        }

        /// <summary>
        /// True for the three states that have no data to show: idle, loading and failed.
        /// </summary>
        public bool NoData => _state == ViewState.NoData || _state == ViewState.NoDataLoading || _state == ViewState.NoDataError;

        /// <summary>
        /// Returns a string key only for the two persisting states, and null for every other state,
        /// including Loading.
        /// </summary>
        public string BusyLabel
        {
            get
            {
                switch (_state)
                {
                    case ViewState.PersistingToDevice:
                        return "devicesetting_persisting_todevice";
                    case ViewState.PersistingToModel:
                        return "devicesetting_persisting_tomodel";
                }

                return null;
            }
        }

        protected ViewState State
        {
            get => _state;
            set
            {
                // Dependent flags are raised only when SetProperty reports an actual change.
                if (SetProperty(ref _state, value))
                {
                    RaisePropertyChanged(() => Busy);
                    RaisePropertyChanged(() => BusyLabel);
                    RaisePropertyChanged(() => NoData);
                }
            }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            private set
            {
                // Logs and raises HasErrorMessage only when the text actually changes; setting
                // null clears HasErrorMessage.
                if (SetProperty(ref _errorMessage, value))
                {
                    _logger.LogDebug($"Setting error message to \"{value}\"");
                    RaisePropertyChanged(() => HasErrorMessage);
                }
            }
        }

        /// <summary>
        /// False before Prepare and after Dispose, when there is no connectivity object.
        /// </summary>
        public bool CanLoadDiagnosticsData => _connectivity?.IsConnected ?? false;

        public bool HasErrorMessage => ErrorMessage != null;

        /// <summary>
        /// Created lazily on first access and cached, so bindings always get the same command
        /// instance.
        /// </summary>
        public ICommand TriggerRefreshDiagnosticsDataCommand => _triggerRefreshDiagnosticsData ??=
            new MvxCommand(TriggerRefreshDiagnosticsData);

        /// <summary>
        /// The refresh does not check CanLoadDiagnosticsData; with the device out of reach, the
        /// service failure is shown through OnDiagnosticsDataLoadError.
        /// </summary>
        private void TriggerRefreshDiagnosticsData()
        {
            // The loading state depends on whether data is already shown, so the page stays in
            // no-data mode until a load succeeds.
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


        public DateTime Comissioning
        {
            get => _comissioning;
            set => SetProperty(ref _comissioning, value);
        }

        public string LastDataRequest
        {
            get => _lastDataRequest;
            set => SetProperty(ref _lastDataRequest, value);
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

        public string LastFactoryReset
        {
            get => _lastFactoryReset;
            set => SetProperty(ref _lastFactoryReset, value);
        }



        public ObservableCollection<DiagnosticsItemViewModel> LastLearningTrips
        {
            get => _lastLearningTrips;
            set => SetProperty(ref _lastLearningTrips, value);
        }


        public ObservableCollection<DiagnosticsItemViewModel> LastErrors
        {
            get => _lastErrors;
            set
            {
                // SetProperty notifies only on change, while the explicit raise also fires when
                // the same instance is assigned again.
                SetProperty(ref _lastErrors, value);
                RaisePropertyChanged(nameof(LastErrors));
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes and releases the connectivity object, so later handlers and
            // CanLoadDiagnosticsData see no connection.
            _connectivity?.Dispose();
            _connectivity = null;
            base.Dispose(disposing);
        }

        private ICommand _triggerRefreshDiagnosticsData;

        /// <summary>
        /// Busy and NoData group these states, and BusyLabel looks at the two persisting states
        /// alone.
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
    }
}
