/*
 * Settings screen model for one appliance type that adds channel display and navigation to the
 * shared appliance settings base. The four channel properties read straight from the current
 * appliance through ChannelWithAction. OnAppliancePersisted re-raises their change notifications
 * because the base replaces its appliance copy when a matching persisted message arrives. Commands
 * are created on first access and then reused. Channel settings, the device log list and the
 * appliance list are reached through the navigation service, each built from the current
 * appliance.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Models.DiagnosticModels;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.Services;
using Torvitec.App.Core.Services.Permissions;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Extensions;
using Torvitec.BleApp.Core.Models.Connectivity;
using Torvitec.BleApp.Core.Models.Settings;
using Torvitec.BleApp.Core.Models.Settings.Devices;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.Services;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using SAL.BlueConnect.API.Devices;

namespace Torvitec.BleApp.Core.ViewModels.TabOverview
{
    public class ApplianceSettingsHetsbtViewModel : ApplianceSettingsBaseViewModel<HETSBTDeviceSettings>, IHasCancelCommand
    {
        #region Fields
        /// <summary>
        /// Created on first read of TriggerShowChannelSettingsCommand; its int argument is a
        /// zero-based channel index, so 0 selects the channel with action CHANNEL_1.
        /// </summary>
        private IMvxCommand<int> _triggerShowChannelSettingsCommand;
        private bool _viewModelIsVisible;
        private ICommand _closeCommand;
        private ICommand _triggerShowDeviceLogListCommand;

        #endregion

        /// Initializes a new instance of the <see cref="ApplianceSettingsHetsbtViewModel"/> class.
        public ApplianceSettingsHetsbtViewModel(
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
                navigationService, deviceInfo, messageBus, applicationConfiguration)
        {
        }

        #region Commands

        /// Gets the trigger show channel settings command, which initiates the navigation to the channel settings view model.
        public IMvxCommand<int> TriggerShowChannelSettingsCommand
        {
            get { return _triggerShowChannelSettingsCommand ?? (_triggerShowChannelSettingsCommand = new MvxCommand<int>(TriggerShowChannelSettings)); }
        }

        public ICommand TriggerShowDeviceLogListCommand
        {
            get { return _triggerShowDeviceLogListCommand ?? (_triggerShowDeviceLogListCommand = new MvxAsyncCommand(TriggerShowDeviceLogList)); }
        }

        /// <summary>
        /// Each read looks the channel up again by its action, so after OnAppliancePersisted the
        /// view gets the name from the replaced appliance copy rather than a stored value.
        /// </summary>
        public string ChannelOneName
        {
            get { return ChannelWithAction(DeviceAction.CHANNEL_1).Name.ToString(); }
        }

        public string ChannelTwoName
        {
            get { return ChannelWithAction(DeviceAction.CHANNEL_2).Name.ToString(); }
        }

        public ChannelCategory ChannelOneCategory
        {
            get { return ChannelWithAction(DeviceAction.CHANNEL_1).Category; }
        }

        public ChannelCategory ChannelTwoCategory
        {
            get { return ChannelWithAction(DeviceAction.CHANNEL_2).Category; }
        }

        #endregion


        #region Overridden Methods

        /// <summary>
        /// Called by the base after it swaps in the appliance from a persisted message; the channel
        /// names and categories have no fields of their own, so without these notifications the
        /// view would keep showing the old values.
        /// </summary>
        protected override void OnAppliancePersisted()
        {
            RaisePropertyChanged(() => ChannelOneName);
            RaisePropertyChanged(() => ChannelTwoName);
            RaisePropertyChanged(() => ChannelOneCategory);
            RaisePropertyChanged(() => ChannelTwoCategory);
        }

        /// Specifies properties to be loaded from the device
        protected override PropertyBundle PropertiesToLoad => PropertyBundle.WELTARIO;

        #endregion

        /// <summary>
        /// Backed by this class's own _closeCommand field, not the base class's private one, yet it
        /// pops to the appliance list in the same way as the base CloseCommand.
        /// </summary>
        public ICommand CancelCommand
        {
            get { return _closeCommand ?? (_closeCommand = new MvxAsyncCommand(TriggerClose)); }
        }

        /// Triggers the show channel settings.
        private void TriggerShowChannelSettings(int channelIndex)
        {
            // True only if every channel of the appliance is enabled; an appliance with no
            // channels leaves it true.
            var allChannelsEnabled = true;
            foreach(IChannel c in _appliance.Channels) 
            {
                if(!c.IsEnabled) {
                    allChannelsEnabled = false;
                }
            }

            // The index counts the channels by their action, as the channel names shown do; an
            // index without a channel yields null and nothing is opened.
            var channel = ChannelWithAction(DeviceAction.CHANNEL_1 + (uint)channelIndex);
            if (channel == null) return;

            ChannelParameter parameter;

            // The third argument is true when the chosen channel is disabled or every channel is
            // enabled, and false only for an enabled channel while another is disabled. Example:
            // channel 1 enabled and channel 2 disabled gives false for index 0 and true for index
            // 1.
            if(!channel.IsEnabled) {
                parameter = new ChannelParameter(_appliance, channel, true);
            } else {
                parameter = new ChannelParameter(_appliance, channel, allChannelsEnabled);
            }

            _navigationService.Navigate<ChannelSettingsViewModel, ChannelParameter>(parameter);
        }

        private async Task TriggerShowDeviceLogList()
        {
            // The log list receives the appliance as it is at the moment of the tap, wrapped in
            // the same parameter type this screen is prepared with.
            var parameter = new ApplianceParameter(_appliance);

            await _navigationService.Navigate<DeviceLogItemListViewModel, ApplianceParameter>(parameter)
                    .ConfigureAwait(false);
        }

        /// <summary>
        /// Repeats the base class's close handler, which is private and so cannot be called from
        /// here.
        /// </summary>
        private Task TriggerClose()
        {
            return _navigationService.PopTo(typeof(ApplianceListViewModel), null, true);
        }
    }
}
