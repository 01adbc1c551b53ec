/*
 * Settings page for one device family, built on the shared settings base. It exposes the name and
 * category of the channels with actions Channel1 and Channel2. When the base reports that the
 * appliance was persisted, it raises change notifications for those four values so bound views
 * re-read them. A command opens the settings page for a channel chosen by index and passes a flag
 * that depends on which channels are enabled.
 */
using System.Linq;
using Torvitec.App.Core.Input;
using Torvitec.BleApp.Core.Commands.Channel;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Helpers;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Connectivity;
using Torvitec.BleApp.Core.Models.Settings;
using Torvitec.BleApp.Core.Models.Settings.Devices;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.Services.Permissions;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Plugin.DeviceInfo.Abstractions;
using SAL.BlueConnect.API.Devices;

namespace Torvitec.BleApp.Core.ViewModels
{
    public class ApplianceSettingsHetsbtViewModel : ApplianceSettingsBaseViewModel<HETSBTDeviceSettings>
    {
        private IMvxCommand<int> _triggerShowChannelSettingsCommand;

        public ApplianceSettingsHetsbtViewModel(
            IAppliancesService appliancesService,
            IApplianceSettingsService settingsService,
            IApplianceConnectivityFactory applianceConnectivityFactory,
            IKeyChainService keyChainService,
            IDeviceScannerService deviceScannerService,
            INotificationService notificationService,
            IMvxLogProvider logProvider,
            IPermissionsService permissionsService,
            IMvxNavigationService navigationService,
            IDeviceInfo deviceInfo,
            IMvxMessenger messageBus,
            IApplicationConfiguration applicationConfiguration)
            : base(
                appliancesService,
                settingsService,
                applianceConnectivityFactory,
                keyChainService,
                deviceScannerService,
                notificationService,
                logProvider,
                permissionsService,
                navigationService,
                deviceInfo,
                messageBus,
                applicationConfiguration)
        {
        }

        /// <summary>
        /// Created on first read and cached; the int parameter is the channel's position in the
        /// appliance's channel list.
        /// </summary>
        public IMvxCommand<int> TriggerShowChannelSettingsCommand
        {
            get
            {
                return _triggerShowChannelSettingsCommand
                       ?? (_triggerShowChannelSettingsCommand = new MvxCommand<int>(TriggerShowChannelSettings));
            }
        }

        /// <summary>
        /// The channel's name is converted through NonemptyString before it is returned as a
        /// string.
        /// </summary>
        public string ChannelOneName =>
            (string)(NonemptyString)ChannelWithAction(DeviceAction.Channel1).Name;

        public string ChannelTwoName =>
            (string)(NonemptyString)ChannelWithAction(DeviceAction.Channel2).Name;

        public ChannelCategory ChannelOneCategory => ChannelWithAction(DeviceAction.Channel1).Category;
        public ChannelCategory ChannelTwoCategory => ChannelWithAction(DeviceAction.Channel2).Category;

        /// <summary>
        /// Channel names and categories are computed properties, so they must be re-raised after a
        /// persist for bindings to update.
        /// </summary>
        protected override void OnAppliancePersisted()
        {
            RaisePropertyChanged(() => ChannelOneName);
            RaisePropertyChanged(() => ChannelTwoName);
            RaisePropertyChanged(() => ChannelOneCategory);
            RaisePropertyChanged(() => ChannelTwoCategory);
        }

        protected override PropertyBundle PropertiesToLoad => PropertyBundle.WELTARIO;

        private void TriggerShowChannelSettings(int channelIndex)
        {
            // Stays true only when every channel is enabled; a single disabled channel makes it
            // false.
            var lastChannel = true;

            foreach (var channel in _appliance.Channels)
            { if (!channel.IsEnabled) { lastChannel = false; } }

            var channelModel = _appliance.Channels.ElementAtOrDefault(channelIndex);

            // An index outside the channel list gives null from ElementAtOrDefault, so nothing is
            // opened.
            if (channelModel == null) { return; }

            // A disabled target always gets true. An enabled target gets the all-enabled result.
            // Example: channels [enabled, disabled] with index 0 gives false, and with index 1
            // gives true.
            ChannelParameter parameter;
            if (channelModel.IsEnabled == false)
            {
                parameter = new ChannelParameter(_appliance, channelModel, true);
            }
            else
            {
                parameter = new ChannelParameter(_appliance, channelModel, lastChannel);
            }
            _navigationService.Navigate<ChannelSettingsViewModel, ChannelParameter>(parameter);
        }
    }
}
