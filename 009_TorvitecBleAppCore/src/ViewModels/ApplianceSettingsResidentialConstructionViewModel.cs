/*
 * Settings page for residential devices, built on the shared settings base. During Prepare it
 * creates one switch item per appliance channel and exposes them through a read-only view of an
 * internal list. Any property change on an item makes the page persist its settings through the
 * base class, with failures intercepted. A command opens the basic diagnostics page for the
 * appliance.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Torvitec.App.Core.Input;
using Torvitec.App.Core.Models.Message;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Commands;
using Torvitec.BleApp.Core.Commands.Channel;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Helpers;
using Torvitec.BleApp.Core.InternetQuery;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Connectivity;
using Torvitec.BleApp.Core.Models.Settings;
using Torvitec.BleApp.Core.Models.Settings.Devices;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.Services.Permissions;
using Torvitec.Core.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Plugin.DeviceInfo.Abstractions;

namespace Torvitec.BleApp.Core.ViewModels
{
    public class ApplianceSettingsResidentialConstructionViewModel
        : ApplianceSettingsBaseViewModel<ResidentialConstructionDeviceSettings>
    {
        /// <summary>
        /// A read-only wrapper set in the constructor over the internal list. Changes made to the
        /// list in Prepare show through it, though the wrapper itself raises no collection-change
        /// notifications.
        /// </summary>
        public IReadOnlyList<ChannelSwitchItemViewModel> ChannelItems { get; }

        private readonly List<ChannelSwitchItemViewModel> _channelItems =
            new List<ChannelSwitchItemViewModel>();

        private IMvxAsyncCommand _triggerShowBasicDeviceDiagnosticsDataCommand;

        public ApplianceSettingsResidentialConstructionViewModel(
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
            ChannelItems = new ReadOnlyCollection<ChannelSwitchItemViewModel>(_channelItems);
        }

        public IMvxAsyncCommand TriggerShowBasicDeviceDiagnosticsDataCommand
        {
            get
            {
                return _triggerShowBasicDeviceDiagnosticsDataCommand ??
                       (_triggerShowBasicDeviceDiagnosticsDataCommand =
                           new MvxAsyncCommand(TriggerShowBasicDeviceDiagnosticsData));
            }
        }


        /// <summary>
        /// The base is prepared first, then the items are rebuilt. Clearing the list first means a
        /// repeated Prepare does not duplicate items.
        /// </summary>
        protected override void Prepare(IAppliance appliance)
        {
            base.Prepare(appliance);

            _channelItems.Clear();

            for (var index = 0; index < appliance.Channels.Count; index++)
            {
                // The second argument is false only for the first channel. Example: three channels
                // give false, true, true.
                var channelViewModel = new ChannelSwitchItemViewModel(appliance.Channels[index], index > 0);
                channelViewModel.PropertyChanged += OnChannelSwitchItemPropertyChanged;
                _channelItems.Add(channelViewModel);
            }
        }
        protected override PropertyBundle PropertiesToLoad => PropertyBundle.ResidentialDevice;

        /// <summary>
        /// Uses the base Appliance property to build the parameter for the diagnostics page.
        /// </summary>
        private async Task TriggerShowBasicDeviceDiagnosticsData()
        {
            var parameter = new ApplianceParameter(Appliance);
            await _navigationService.Navigate<BasicDiagnosticsDataViewModel, ApplianceParameter>(parameter).ConfigureAwait(false);
        }

        /// <summary>
        /// Persists on any property change, whatever property raised it. InterceptFailures handles
        /// errors from the fire-and-forget task, which this handler does not await.
        /// </summary>
        private void OnChannelSwitchItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PersistSettingsToModelAsync(true).InterceptFailures();
        }
    }
}
