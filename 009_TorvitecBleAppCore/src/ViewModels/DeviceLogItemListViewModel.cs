/*
 * Loads a device's log and exposes it as a list of row view models with view state and error text
 * for the page. Prepare stores the appliance, and ViewAppeared then starts
 * TriggerReloadDeviceInfoLog, which shows a loading dialog and checks that the user's most
 * permitted key for the device is a root key valid now. It then awaits the diagnostics service and
 * hands the result to OnDeviceLogLoaded. That method builds one DeviceLogItemViewModel per entry
 * and sets State to ShowData or NoData. Any exception on the way goes to
 * OnDeviceLogItemInfoLoadError, which empties the list, sets NoDataError and fills ErrorMessage.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Extensions.Library;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Commands;
using SAL.BlueConnect.API.Keys;
using TorvitecCoreConfiguration = Torvitec.BleApp.Core.Configurations;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using SAL.BlueConnect.API.Devices;

namespace Torvitec.BleApp.Core.ViewModels
{
    public class DeviceLogItemListViewModel : PageViewModel<ApplianceParameter>
    {
        private readonly IUserDialogs _userDialogs;
        private readonly IDiagnosticsDataService _diagnosticDataService;
        protected readonly ILogger _logger;
        private ObservableCollection<DeviceLogItemViewModel> _deviceLogItemViewModels;
        private ICommand _triggerReloadDeviceLog;
        private IAppliance _appliance;
        private bool haveData = false;
        private IProgressDialog _loadingDialog;

        protected DeviceLogItemListViewModel.ViewState _state;

        protected string _errorMessage;
        /// <summary>
        /// Drives the bound NoData flag: three of the four states count as having no data, and only
        /// ShowData does not.
        /// </summary>
        protected enum ViewState
        {
            NoDataError,
            NoDataLoading,
            NoData,
            ShowData
        }
        public DeviceLogItemListViewModel(
            ILogger logger,
            IUserDialogs userDialogs,
            IDiagnosticsDataService diagnosticsDataService)
        {
            Guard.NotNull(logger, nameof(logger));
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(diagnosticsDataService, nameof(diagnosticsDataService));

            _logger = logger;
            _userDialogs = userDialogs;
            _diagnosticDataService = diagnosticsDataService;
            Title = Strings.DeviceLogInfoTitle;
        }

        /// <summary>
        /// Must run before ViewAppeared, because the reload reads the stored appliance's DeviceId
        /// and passes the appliance on to the service and to every row.
        /// </summary>
        public override void Prepare(ApplianceParameter parameter)
        {
            base.Prepare(parameter);
            _appliance = parameter.Appliance;
        }
        
        /// <summary>
        /// Created on first access and cached in the field, so every binding gets the same command
        /// instance.
        /// </summary>
        public ICommand TriggerReloadDeviceInfoCommand => _triggerReloadDeviceLog ?? (_triggerReloadDeviceLog =
                                                              new MvxCommand(TriggerReloadDeviceInfoLog));

        public bool NoData => _state == ViewState.NoData
                              || _state == ViewState.NoDataLoading
                              || _state == ViewState.NoDataError;

        /// <summary>
        /// NoData is computed from the state, so it is re-announced only when SetProperty reports
        /// an actual change of state.
        /// </summary>
        protected ViewState State
        {
            get => _state;
            set
            {
                if (SetProperty(ref _state, value))
                {
                    RaisePropertyChanged(() => NoData);
                }
            }
        }
        /// <summary>
        /// Picks the empty-list image by the configured customer app id, checking one id after
        /// another; an id not listed falls back to "ic_no_data".
        /// </summary>
        public string ImageName
        {
            get 
            {
                if(TorvitecCoreConfiguration.OemConfiguration.CustomerAppId == TorvitecCoreConfiguration.CustomAppId.Midazo)
                    return "ic_no_data_midazo";

                if (TorvitecCoreConfiguration.OemConfiguration.CustomerAppId == TorvitecCoreConfiguration.CustomAppId.Cynetec)
                    return "ic_no_data_cynetec";

                if (TorvitecCoreConfiguration.OemConfiguration.CustomerAppId == TorvitecCoreConfiguration.CustomAppId.Cymero)
                    return "ic_no_data_cymero";

                if (TorvitecCoreConfiguration.OemConfiguration.CustomerAppId == TorvitecCoreConfiguration.CustomAppId.Velretix)
                    return "ic_no_data_velretix";

                return "ic_no_data";
            }
           
        }
        /// <summary>
        /// Null means no error. HasErrorMessage is raised only when the value really changes, so
        /// setting null twice raises it once.
        /// </summary>
        public string ErrorMessage
        {
            get => _errorMessage;
            private set
            {
                if (SetProperty(ref _errorMessage, value))
                {
                    _logger.LogDebug($"Setting error message to \"{value}\"");
                RaisePropertyChanged(() => HasErrorMessage);
                }
            }
        }

        public bool HasErrorMessage => ErrorMessage != null;

        public ObservableCollection<DeviceLogItemViewModel> DeviceLogItems
        {
            get => _deviceLogItemViewModels;
            set
            {
                SetProperty(ref _deviceLogItemViewModels, value);
                RaisePropertyChanged(nameof(DeviceLogItems));
            }
        }
        public override void ViewAppeared()
        {
            base.ViewAppeared();
            this.TriggerReloadDeviceInfoLog();
        }

        /// <summary>
        /// Runs as async void, so the catch block below is the only place where failures from the
        /// key check or the awaited refresh are handled. The key check runs before the refresh, so
        /// a missing or wrong key never reaches the service. On success, OnDeviceLogLoaded hides
        /// the loading dialog; on failure, the catch block hides it.
        /// </summary>
        private async void TriggerReloadDeviceInfoLog()
        {
            try
            {
                this.haveData = true;
                _loadingDialog = _userDialogs.Loading();
                _loadingDialog.Show();
                this.EnsureHasRootKey(_appliance.DeviceId);
                var result = await _diagnosticDataService.RefreshDeviceLog(_appliance);
                this.OnDeviceLogLoaded(result);
            }
            catch (Exception ex)
            {
                this.OnDeviceLogItemInfoLoadError(ex);
                this.haveData = false;
                _loadingDialog?.Hide();
            }
        }
        
        
        private void OnDeviceLogLoaded(SAL.BlueConnect.API.Devices.DeviceLog deviceLog)
        {
            // Uses LINQ Count over the whole log. A non-empty log replaces DeviceLogItems with a
            // new collection built from all entries; an empty log leaves the previous collection
            // in place and only switches the state to NoData.
            if (deviceLog.Count() > 0)
            {
                this.DeviceLogItems =  new ObservableCollection<DeviceLogItemViewModel>(
                                               deviceLog.Select(c => new DeviceLogItemViewModel(c,_appliance)).ToList());
                    this.haveData = true;
                   
               
                State = ViewState.ShowData;
                this.RaiseAllPropertiesChanged();
                _loadingDialog?.Hide();
                
            }
            else 
            {
                State = ViewState.NoData;
                _loadingDialog?.Hide();
            }

            // Clears any earlier error after both branches, so a successful reload after a failure
            // hides the old message.
            ErrorMessage = null;
        }
        private void OnDeviceLogItemInfoLoadError(Exception exception)
        {
            
            // Empties the bound list, if one exists, so rows from an earlier load are not shown
            // next to the error.
            _deviceLogItemViewModels?.Clear();

            State = ViewState.NoDataError;
            // Only key problems get the specific message about a missing root key; any other
            // exception, service errors included, gets the generic text.
            if (exception is InvalidAuthenticationKeyException)
            {

                ErrorMessage = Strings.DevicesettingErrorNoroot;
                return;
            }

            ErrorMessage = "Irgendwas ist schief gegangen bitte versuch es erneut";
        }

        /// <summary>
        /// Looks up the most permitted key that the key chain holds for the device and requires
        /// three things in order: the key exists, it is a ROOT_KEY, and IsValidNow is true. The
        /// first check that fails throws InvalidAuthenticationKeyException, which the caller's
        /// catch turns into the no-root error message.
        /// </summary>
        private AuthenticationKey EnsureHasRootKey(Guid deviceId)
        {
            var key = Mvx.IoCProvider.Resolve<IDeviceExplorerProvider>().DeviceExplorer.KeyChain.MostPermittedKeyOfDevice(deviceId);
            if (key == null)
            {
                throw new InvalidAuthenticationKeyException($"The user has no key to access device {deviceId}. Expected to have a root key to access device properties");
            }

            if (key.Type != KeyType.ROOT_KEY)
            {
                throw new InvalidAuthenticationKeyException($"The most permitted key of device {deviceId} is no {KeyType.ROOT_KEY} - which is expected to access device properties");
            }

            if (key.IsValidNow() == false)
            {
                throw new InvalidAuthenticationKeyException($"The most permitted key of device {deviceId} is not valid - which is expected to access device properties");
            }

            return key;
        }
    }
}
