/*
 * Settings screen model for appliances whose channels are shown as on/off switch items and whose
 * gate type can be picked when the user configuration supports it. Prepare rebuilds the switch
 * items from the appliance's channels, and ChannelItems is a read-only view over that same list,
 * so it reflects each rebuild. A property change on any switch item persists the settings and then
 * locks or unlocks items so the last enabled channel stays locked, using a one-shot flag to skip
 * the change this handler raises itself. The gate type flows from the picker interaction into
 * DoSetGateType, which writes it into the user configuration and persists without awaiting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.Services;
using Torvitec.App.Core.Services.Permissions;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Extensions;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Connectivity;
using Torvitec.BleApp.Core.Models.Settings;
using Torvitec.BleApp.Core.Models.Settings.Devices;
using Torvitec.BleApp.Core.Models.Settings.ValueSelection;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using SAL.BlueConnect.API.Devices;

namespace Torvitec.BleApp.Core.ViewModels.TabOverview
{
    public class ApplianceSettingsResidentialConstructionViewModel : ApplianceSettingsBaseViewModel<ResidentialConstructionDeviceSettings>, IHasCancelCommand
    {
        #region Fields

        /// <summary>
        /// Rebuilt by every Prepare call; ChannelItems wraps this instance, so the list must be
        /// cleared and refilled, never replaced.
        /// </summary>
        private readonly List<ChannelSwitchItemViewModel> _channelItems = new List<ChannelSwitchItemViewModel>();
        private IMvxCommand<object> _triggerChangeGateTypValueCommand;
        protected MvxInteraction<SelectableValueCollection> _changeGateTypInteraction = new MvxInteraction<SelectableValueCollection>();
        private bool _viewModelIsVisible;
        private ICommand _closeCommand;
        private ICommand _setGateTypeCommand;

        #endregion

        /// Initializes a new instance of the class.
        public ApplianceSettingsResidentialConstructionViewModel(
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
            // The wrapper is made once over _channelItems, so later rebuilds in Prepare show
            // through without a new property value.
            ChannelItems = new ReadOnlyCollection<ChannelSwitchItemViewModel>(_channelItems);
        }

        /// Gets the channel switch items.
        public IReadOnlyList<ChannelSwitchItemViewModel> ChannelItems { get; }

        #region Commands

        /// Gets the trigger change gate type value command, which initiates the picker to change the gate type.
        public IMvxCommand<object> TriggerChangeGateTypValueCommand
        {
            get { return _triggerChangeGateTypValueCommand ?? (_triggerChangeGateTypValueCommand = new MvxCommand<object>(TriggerChangeGateTypValue)); }
        }

        public ICommand SetGateTypeCommand
        {
            get { return _setGateTypeCommand ?? (_setGateTypeCommand = new MvxCommand<SelectableValueCollection>(DoSetGateType)); }
        }

        /// Gets the change gate type interaction, which is used to invoke the view to show a prompt to change the gate type.
        public IMvxInteraction<SelectableValueCollection> ChangeGateTypInteraction
        {
            get { return _changeGateTypInteraction; }
        }

        #endregion

        #region Overridden Methods

        protected override void Prepare(IAppliance appliance)
        {
            base.Prepare(appliance);

            // reset
            _channelItems.Clear();

            for(int channelIndex = 0; channelIndex < appliance.Channels.Count; channelIndex ++ ) {
               
                var channel = appliance.Channels[channelIndex];

                ChannelSwitchItemViewModel item;
                // An item is created with false only for the single channel that is enabled when
                // at most one is enabled. All others get true, including every channel when none
                // is enabled. Example: channel A enabled and B disabled gives A false and B true,
                // while both enabled gives true to both.
                if(appliance.Channels.Where(c => c.IsEnabled).ToList().Count <= 1 && channel.IsEnabled) {
                    item = new ChannelSwitchItemViewModel(channel, false);
                }
                else {
                    item = new ChannelSwitchItemViewModel(channel, true);
                }
                
                // Subscribed so that a change on any item persists and rebalances the locks in
                // OnChannelSwitchItemPropertyChanged.
                item.PropertyChanged += OnChannelSwitchItemPropertyChanged;
                _channelItems.Add(item);
               
            }
        }

        /// Specifies properties to be loaded from the device
        protected override PropertyBundle PropertiesToLoad => PropertyBundle.ResidentialDevice;

        #endregion
        
        public ICommand CancelCommand
        {
            get { return _closeCommand ?? (_closeCommand = new MvxAsyncCommand(TriggerClose)); }
        }

        /// Gets or sets the gate type of the appliance.
        public GateType GateType
        {
            get
            {
                // Only SupraMatic4ApplianceUserConfiguration stores a gate type; for every other
                // configuration the default value from OperatorGateType is reported.
                if(_appliance.UserConfiguration is Torvitec.BleApp.Core.Models.SupraMatic4ApplianceUserConfiguration)
                    return (_appliance.UserConfiguration as SupraMatic4ApplianceUserConfiguration).GateType;
     
                return OperatorGateType.DefaultGateTypeValue;
            }

            set
            {
                // The write is dropped when the configuration has no gate type or the value is
                // unchanged. This setter only changes the in-memory configuration; persisting is
                // left to DoSetGateType.
                if(_appliance.UserConfiguration is Torvitec.BleApp.Core.Models.SupraMatic4ApplianceUserConfiguration && (_appliance.UserConfiguration as SupraMatic4ApplianceUserConfiguration).GateType != value) {
                    (_appliance.UserConfiguration as SupraMatic4ApplianceUserConfiguration).GateType = value;
                    RaisePropertyChanged(() => GateType);
                }
            }
        }

        public bool CanEditGateType
        {
            get
            {
                // Uses the same type check as GateType, so editing is offered only where the
                // setter can take effect.
                if(_appliance.UserConfiguration is Torvitec.BleApp.Core.Models.SupraMatic4ApplianceUserConfiguration)
                    return true;
                else return false;
            }
        }
        /// Triggers the change gate type value.
        private void TriggerChangeGateTypValue(object sender)
        {
            if(_appliance.UserConfiguration is Torvitec.BleApp.Core.Models.SupraMatic4ApplianceUserConfiguration) {
                SupraMatic4ApplianceUserConfiguration config = _appliance.UserConfiguration as SupraMatic4ApplianceUserConfiguration;

                // The container pairs a fixed 0 with the sender that started the picker.
                SelectableValueCollection values =  new SelectableValueCollection(new SelectableValueContainer(0, sender), null);

                // Only the gate types granted by the configuration become options, with the
                // current one marked selected. Nothing is raised for other configuration types.
                GenerateSelectableValueCollection(typeof(GateType), config.GrantedGateTypes, values, config.GateType);

                _changeGateTypInteraction.Raise(values);
            }
        }

        /// Computes the set gate type command.
        protected virtual void DoSetGateType(SelectableValueCollection values)
        {
            Guard.NotNull(values, nameof(values));

            // The first entry of the returned collection is taken as the chosen gate type; the
            // cast assumes it holds a GateType.
            var value = (GateType) values.First().Value;

            GateType = value;
            // Persisting starts without being awaited; failures go to InterceptFailures instead of
            // to the command.
            PersistSettingsToModelAsync(true).InterceptFailures();
        }

        /// Generate selectable value collection for the given enumeration type.
        private void GenerateSelectableValueCollection(Type enumType, IEnumerable possibleValues, SelectableValueCollection output, object currentValue)
        {
            Guard.NotNull(enumType, nameof(enumType));

            // Example: granted types A and B with current B yield two entries with only B
            // selected, under a title labelled from the enum type.
            output.Title = Label.For(enumType);

            foreach(object value in possibleValues) {
                string description = Label.For(value);
                bool isSelected = currentValue.Equals(value);

                output.Add(new SelectableValue(value, description, isSelected));
            }
        }
        
        /// <summary>
        /// Set just before the handler changes an item's CanChangeIsEnabled. The next
        /// PropertyChanged from any item is then ignored once and the flag cleared, instead of
        /// persisting and rebalancing again.
        /// </summary>
        private bool suppressNextPropertyChangedEvent = false;

        private void OnChannelSwitchItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (suppressNextPropertyChangedEvent == false)
            {
                // Persists on every property change of an item, whatever the property name, before
                // the lock check.
                PersistSettingsToModelAsync(true).InterceptFailures();

                // With at most one enabled channel left, the first enabled item is locked so it
                // can't be switched off. Example: A and B on and C off; turning B off leaves only
                // A on, so A is locked.
                if(ChannelItems.Where(i => i.IsEnabled).ToList().Count <= 1) {
                    suppressNextPropertyChangedEvent = true;
                    ChannelItems.Where(i => i.IsEnabled).ToList().FirstOrDefault().CanChangeIsEnabled = false;
                    return;
                }
                else
                {
                    // Otherwise a single locked item is unlocked per event. Continuing the
                    // example, turning C on gives two enabled channels, so A is unlocked.
                    if(ChannelItems.Where(i => !i.CanChangeIsEnabled).ToList().Count > 0) {
                        suppressNextPropertyChangedEvent = true;

                        ChannelItems.Where(i => !i.CanChangeIsEnabled).ToList().FirstOrDefault().CanChangeIsEnabled = true;
                        return;
                    }

                }

            }
            else
                suppressNextPropertyChangedEvent = false;
        }



        /// <summary>
        /// Repeats the base class's close handler, which is private and not reachable from here.
        /// </summary>
        private Task TriggerClose()
        {
            return _navigationService.PopTo(typeof(ApplianceListViewModel), null, true);
        }
    }
}
