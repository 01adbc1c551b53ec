using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Torvitec.App.Core.BlueConnect.Api;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Input;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.Services;
using Torvitec.App.Core.Services.Permissions;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Commands;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Extensions;
using Torvitec.BleApp.Core.Messages;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Connectivity;
using Torvitec.BleApp.Core.Models.Settings.Devices;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace Torvitec.BleApp.Core.ViewModels.TabOverview
{
    /// <summary>
    /// Shared settings page for one appliance. It renames the device, reads and sets the device
    /// clock, and replaces its appliance copy when another part of the app persists the same
    /// appliance.
    /// </summary>
    public abstract class ApplianceSettingsBaseViewModel<TSettings>
        : SettingsPersistanceBaseViewModel<TSettings, ApplianceParameter>
        , IViewModelVisibility, IHasCloseCommand
        where TSettings : IDeviceSettings, new()
    {
        #region Fields

        private readonly IEssentialsDeviceInfoService _deviceInfo;
        private readonly IApplicationConfiguration _applicationConfiguration;
        private bool _isUpdatingTimeState;
        private DateTime _deviceDate;
        private IMvxAsyncCommand<string> _setDeviceNameCommand;
        private ICommand _triggerRenameDeviceCommand;
        private readonly MvxInteraction<string> _renameDeviceInteraction
            = new MvxInteraction<string>();
        private IMvxAsyncCommand _setTimeCommand;
        private ICommand _closeCommand;
        private IDisposable _appliancePersistedSubscription;
        private bool _viewModelIsVisible;

        #endregion

        /// Initializes a new instance of the <see cref="ApplianceSettingsBaseViewModel{TSettings}"/> class.
        protected ApplianceSettingsBaseViewModel(
            IAppliancesService appliancesService,
            IApplianceSettingsService settingsService,
            IApplianceConnectivityFactory applianceConnectivityFactory,
            IKeyChainService keyChainService,
            IDeviceScannerService deviceScannerService,
            ILogger logger,
            IPermissionsService permissionsService,
            IMvxExtendedNavigationService navigationService,
            IEssentialsDeviceInfoService deviceInfo,
            IMvxMessenger messageBus,
            IApplicationConfiguration applicationConfiguration)
            : base(
                appliancesService,
                settingsService,
                applianceConnectivityFactory,
                keyChainService,
                deviceScannerService,
                logger,
                permissionsService,
                navigationService)
        {
            Guard.NotNull(deviceInfo, nameof(deviceInfo));
            Guard.NotNull(messageBus, nameof(messageBus));
            Guard.NotNull(applicationConfiguration, nameof(applicationConfiguration));

            _deviceInfo = deviceInfo;
            _applicationConfiguration = applicationConfiguration;

            // The returned token is kept so the subscription stays active while this view model
            // lives. It is disposed in Dispose.
            _appliancePersistedSubscription = messageBus.Subscribe<AppliancePersistedMessage>(OnAppliancePersistedMessage);

            _viewModelIsVisible = false;
        }

        protected override async Task LoadSettingsFromDeviceAsync()
        {

          // Base settings load first. The clock is read afterwards as a separate device operation.
          await base.LoadSettingsFromDeviceAsync()
                    .ConfigureAwait(false);

            // The device time is read only with root access. Without it, DeviceDate keeps its
            // previous value.
            if(HasRootAccess) {
                await DeviceOperation.ExecuteDelayed(()
                    => LoadTimeFromDeviceAsync().ConfigureAwait(false));
            }
        }

        public bool IsUpdatingTimeState
        {
            get { return _isUpdatingTimeState; }
            set { SetProperty(ref _isUpdatingTimeState, value); }
        }

        public DateTime DeviceDate
        {
            get { return _deviceDate; }
            set { SetProperty(ref _deviceDate, value); }
        }

        /// Gets the device name.
        public string DeviceName
        {
            // This is always read from the current _appliance, which is replaced by Prepare and by
            // persisted messages.
            get { return _appliance.Name.ToString(); }
        }

        /// Gets the set time command, which sets the device time to the phone time.
        public IMvxAsyncCommand SetTimeCommand
        {
            get { return _setTimeCommand ?? (_setTimeCommand = new MvxAsyncCommand(DoSetTime)); }
        }

        /// Gets the close command, which navigates back to the appliance list.
        public ICommand CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new MvxAsyncCommand(TriggerClose)); }
        }

        /// Gets the trigger rename device command, which raises an interaction to show a prompt for a new device name.
        public ICommand TriggerRenameDeviceCommand
        {
            get { return _triggerRenameDeviceCommand ?? (_triggerRenameDeviceCommand = new MvxCommand(TriggerRenameDevice)); }
        }

        /// Gets the rename device interaction, which raises the prompt request to the view for a new device name.
        public IMvxInteraction<string> RenameDeviceInteraction
        {
            get { return _renameDeviceInteraction; }
        }

        /// Gets the set device name command, which sets a new device name.
        public IMvxAsyncCommand<string> SetDeviceNameCommand
        {
            get { return _setDeviceNameCommand ?? (_setDeviceNameCommand = new MvxAsyncCommand<string>(DoSetDeviceNameAsync)); }
        }

        /// Raises the <see cref="RenameDeviceInteraction"/> with the current device name.
        private void TriggerRenameDevice()
        {
            _renameDeviceInteraction.Raise(DeviceName);
        }

        /// Executes the set device name command, which sets a new device name.
        private async Task DoSetDeviceNameAsync(string newName)
        {
            // A null name is rejected before any command is built or sent.
            Guard.NotNull(newName, nameof(newName));

            var command = CommandFactory.Default.Create<CreateApplianceAsyncCommand>();
            // All properties are copied from the current appliance first, so only the name differs
            // in the saved appliance.
            command.TransferPropertiesFrom(_appliance);
            command.Name = (ApplianceName)newName;

            await command.ExecuteAsync().ConfigureAwait(false);
            // Raised only after the command finishes, so the view shows the saved name.
            await RaisePropertyChanged(() => DeviceName).ConfigureAwait(false);

            // Must also update the preparation parameter to make it work when the
            // user navigates away and then returns to the settings page.
            Prepare(command.Appliance);
        }

        /// Computes the set vibration on notification command.
        private async Task<bool> DoSetVibrationOnNotification(bool vibrateOnNotification)
        {
            var settings = Settings;
            settings.VibrateOnNotification = vibrateOnNotification;
            return await PersistSettingsToModelAsync(true).ConfigureAwait(false);
        }

        /// Called when the appliance has been persisted. Updates local copy of the appliance to the new values
        /// from the message.
        private void OnAppliancePersistedMessage(AppliancePersistedMessage message)
        {
            // Messages about other appliances are ignored. On a match, the message's instance
            // replaces the local copy before the hook runs.
            if (message.Appliance.Equals(_appliance))
            {
                _appliance = message.Appliance;
                OnAppliancePersisted();
            }
        }


        /// <summary>
        /// Hook for derived pages to refresh bindings that read from _appliance. It runs after
        /// _appliance has been replaced.
        /// </summary>
        protected virtual void OnAppliancePersisted()
        {
        }

        /// Executes the set time command, which sets the device time to the phone time.
        private async Task DoSetTime()
        {
            try
            {
                // The busy flag covers both the set and the read-back. The read-back clears it in
                // its own finally, and this finally clears it again if setting fails.
                IsUpdatingTimeState = true;

                // The command lock is held only for the write and released before the read-back,
                // which takes the lock itself.
                using (await _deviceScannerService.LockForCommand().ConfigureAwait(false))
                {
                    await _settingsService.SetDeviceTime(_appliance).ConfigureAwait(false);
                }

                // Reads the clock back so DeviceDate shows the device's value, not the phone time
                // that was sent.
                await DeviceOperation.ExecuteDelayed(LoadTimeFromDeviceAsync).ConfigureAwait(false);
            }
            catch (InvalidDeviceConnectionException invalidDeviceConnectionException)
            {
                // Only connection errors and ErrorException are turned into a page error. Other
                // exceptions reach the command.
                SetErrorFromException(invalidDeviceConnectionException);
            }
            catch (ErrorException errorException)
            {
                SetErrorFromException(errorException);
            }
            finally
            {
                IsUpdatingTimeState = false;
            }
        }

        /// Executes the load time from device task.
        private async Task LoadTimeFromDeviceAsync()
        {
            try
            {
                IsUpdatingTimeState = true;

                using (await _deviceScannerService.LockForCommand().ConfigureAwait(false))
                {
                    // DeviceDate changes only on a successful read. On failure it keeps the last
                    // value.
                    var deviceTime = await _settingsService.GetDeviceTime(_appliance).ConfigureAwait(false);
                    DeviceDate = deviceTime;
                }
            }
            catch (InvalidDeviceConnectionException invalidDeviceConnectionException)
            {
                SetErrorFromException(invalidDeviceConnectionException);
            }
            catch (ErrorException errorException)
            {
                SetErrorFromException(errorException);
            }
            finally
            {
                IsUpdatingTimeState = false;
            }
        }

        /// Handles object cleanup.
        /// If true, cleans up managed resources. Otherwise, cleans up unmanaged resources only.
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Runs after base cleanup. Setting the field to null makes a second Dispose call do
            // nothing here.
            _appliancePersistedSubscription?.Dispose();
            _appliancePersistedSubscription = null;
        }

        private Task TriggerClose()
        {
            // Returns to the appliance list rather than one page back.
            return _navigationService.PopTo(typeof(ApplianceListViewModel), null, true);
        }
        public void OnViewVisibleChanged(bool isVisible)
        {
            _viewModelIsVisible = isVisible;

        }
    }
}
