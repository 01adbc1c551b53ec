/*
 * Backs the settings screen for one channel of a device whose settings hold paired per-channel
 * values, reading and persisting that channel's name, activation, category and relay settings
 * through the base settings view model. Prepare must run first, because it stores the channel that
 * every property reads. That channel's action is what ChooseByChannel uses to pick which of each
 * pair of relay, category and property-bundle values applies. Value edits leave through
 * TriggerChangeValue and RaiseChangeValueInteraction and come back in DoSetValue, where they are
 * persisted; dependent bindings such as CanEditChannelHoldingTime are then re-raised.
 * ChannelSwitchItemViewModel is a lighter list item that toggles the same IChannel's enabled flag
 * without persisting anything itself.
 */
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Models.DiagnosticModels;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.Services.Permissions;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Connectivity;
using Torvitec.BleApp.Core.Models.Settings;
using Torvitec.BleApp.Core.Models.Settings.Devices;
using Torvitec.BleApp.Core.Models.Settings.Devices.HETSBT;
using Torvitec.BleApp.Core.Models.Settings.ValueSelection;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using SAL.BlueConnect.API.Devices;

namespace Torvitec.BleApp.Core.ViewModels
{
    /// <summary>
    /// Typed on HETSBTDeviceSettings, so Settings exposes Relay1 and Relay2, and prepared with a
    /// ChannelParameter carrying the channel and whether its activation may change.
    /// </summary>
    public class ChannelSettingsViewModel : SettingsPersistanceBaseViewModel<HETSBTDeviceSettings, ChannelParameter>
    {
        /// <summary>
        /// Raised by TriggerRenameChannel with the current channel so the view can ask for a new
        /// name, which comes back through SetChannelNameCommand.
        /// </summary>
        private MvxInteraction<IChannel> _renameChannelInteraction = new MvxInteraction<IChannel>();
        private MvxCommand? _triggerRenameChannelCommand;
        private IMvxAsyncCommand<string>? _setChannelNameCommand;
        private IMvxCommand<object>? _triggerChangeCategoryValueCommand;

        /// <summary>
        /// Null until Prepare assigns it, so reading any channel-backed property before Prepare
        /// throws NullReferenceException.
        /// </summary>
        private IChannel _channel;
        private bool _canChangeChannelActivation;

        public ChannelSettingsViewModel(
            IAppliancesService appliancesService,
            IApplianceSettingsService settingsService,
            IApplianceConnectivityFactory applianceConnectivityFactory,
            IKeyChainService keyChainService,
            IDeviceScannerService deviceScannerService,
            ILogger logger,
            IPermissionsService permissionsService,
            IMvxExtendedNavigationService navigationService)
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
            Title = Strings.ViewChannelsettings;
        }

        public override void Prepare(ChannelParameter parameter)
        {
            base.Prepare(parameter);

            _channel = parameter.Channel;
            _canChangeChannelActivation = parameter.CanChangeChannelActivation;
        }

        protected override async Task LoadSettingsFromDeviceAsync()
        {
            await base.LoadSettingsFromDeviceAsync();

            // Freshly loaded settings change the relay values and therefore whether the holding
            // time is editable, so those three bindings are refreshed together.
            await Task.WhenAll(
                RaisePropertyChanged(() => CanEditChannelHoldingTime),
                RaisePropertyChanged(() => RelayFunctionValue),
                RaisePropertyChanged(() => RelayHoldingTimeValue)
            );
        }

        public ICommand TriggerRenameChannelCommand => _triggerRenameChannelCommand ?? (_triggerRenameChannelCommand = new MvxCommand(TriggerRenameChannel));

        public IMvxInteraction<IChannel> RenameChannelInteraction => _renameChannelInteraction;

        public IMvxAsyncCommand<string> SetChannelNameCommand => _setChannelNameCommand ?? (_setChannelNameCommand = new MvxAsyncCommand<string>(DoSetChannelNameAsync));


        public IMvxCommand<object> TriggerChangeCategoryValueCommand => _triggerChangeCategoryValueCommand ?? (_triggerChangeCategoryValueCommand = new MvxCommand<object>(TriggerChangeCategoryValue));

        private void TriggerRenameChannel()
            => _renameChannelInteraction.Raise(_channel);

        /// <summary>
        /// Writes the name onto the shared channel and persists before raising ChannelName; a null
        /// name fails the guard before anything changes.
        /// </summary>
        private async Task DoSetChannelNameAsync(string name)
        {
            Guard.NotNull(name, nameof(name));

            _channel.Name = (Torvitec.BleApp.Core.Models.ChannelName)name;
            await PersistSettingsToModelAsync(true).ConfigureAwait(false);

            RaiseChannelsChanged();
        }

        /// <summary>
        /// Holding-time editability depends on CanChangeDeviceSettings, so it is re-raised whenever
        /// the base signals that this changed.
        /// </summary>
        protected override void RaiseCanChangeDeviceSettings()
        {
            base.RaiseCanChangeDeviceSettings();

            RaisePropertyChanged(() => CanEditChannelHoldingTime);
        }

        protected void RaiseChannelsChanged()
        {
            RaisePropertyChanged(() => ChannelName);
        }

        public bool IsEnabled
        {
            get => _channel.IsEnabled;
            set
            {
                // Only a real change updates the channel, notifies and starts a persist;
                // RaiseIsEnabledChanged is not awaited, so the setter returns before the persist
                // completes.
                if(_channel.IsEnabled != value)
                {
                    _channel.IsEnabled = value;
                    RaisePropertyChanged(() => IsEnabled);

                    RaiseIsEnabledChanged();
                }
            }
        }

        private async void RaiseIsEnabledChanged()
            => await PersistSettingsToModelAsync(true).ConfigureAwait(false);


        public bool CanChangeChannelActivation => _canChangeChannelActivation;

        /// <summary>
        /// Unlike renaming through SetChannelNameCommand, this setter only changes the channel and
        /// notifies; nothing is persisted here.
        /// </summary>
        public string ChannelName
        {
            get => _channel.Name.ToString();
            set
            {
                _channel.Name = (Torvitec.BleApp.Core.Models.ChannelName)value;
                RaisePropertyChanged(() => ChannelName);
            }
        }

        public ChannelCategory Category
        {
            get => _channel.Category;
            set
            {
                if(_channel.Category != value)
                {
                    _channel.Category = value;
                    RaisePropertyChanged(() => Category);
                }
            }
        }

        /// <summary>
        /// Resolves to the Relay1 identifier for the first channel and the Relay2 identifier for
        /// the second, through ChooseByChannel.
        /// </summary>
        public byte ChannelRelayFunction
            => ChooseByChannel<byte>(
                ValueIdentifier.Relay1Function,
                ValueIdentifier.Relay2Function);

        public byte ChannelRelayHoldingTime
            => ChooseByChannel<byte>(
                ValueIdentifier.Relay1HoldingTime,
                ValueIdentifier.Relay2HoldingTime);

        private RelaySettings Relay
            =>  ChooseByChannel(
                    Settings.Relay1,
                    Settings.Relay2);

        private byte CategoryIdentifier
            => ChooseByChannel<byte>(
                ValueIdentifier.ChannelCategory1,
                ValueIdentifier.ChannelCategory2);

        public RelayFunction RelayFunctionValue => Relay.Function;

        public RelayHoldingTime RelayHoldingTimeValue => Relay.HoldingTime;

        /// <summary>
        /// Offsets the channel's action from CHANNEL_1, so CHANNEL_1 gives index 0 and selects the
        /// first argument. An offset outside the supplied options throws IndexOutOfRangeException.
        /// Every caller here passes exactly two options, with channel one's first.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private T ChooseByChannel<T>(params T[] options)
        {
            var index = (int)_channel.Action - (int)DeviceAction.CHANNEL_1;
            return options[index];
        }

        protected override void TriggerChangeValue(SelectableValueContainer valueContainer)
        {
            // Both relays' holding-time identifiers are checked, not only this channel's.
            if ((valueContainer.Identifier == ValueIdentifier.Relay1HoldingTime
                 || valueContainer.Identifier == ValueIdentifier.Relay2HoldingTime)
                && !CanEditChannelHoldingTime)
            {
                // early return to prevent popup from appearing
                return;
            }

            base.TriggerChangeValue(valueContainer);
        }

        protected override void DoSetValue(SelectableValueCollection values)
        {
            // The category lives on the channel rather than in Settings, so only the first
            // selected value is stored there and then persisted under the storage kind Settings
            // reports for that identifier.
            if (values.Identifier == CategoryIdentifier)
            {
                _channel.Category = (ChannelCategory)values.First().Value;

                PersistSettingsAsync(Settings.BackingStorageKindForValue(values.Identifier))
                    .ContinueWith(_ =>
                    {
                        RaisePropertyChanged(() => RelayFunctionValue);
                        RaisePropertyChanged(() => RelayHoldingTimeValue);
                        RaisePropertyChanged(() => Category);
                        RaisePropertyChanged(() => CanEditChannelHoldingTime);
                    })
                    .InterceptFailures();
                return;
            }

            // Other values are read into Settings from the first selected entry, and Settings is
            // re-raised before the device write starts.
            Settings.ReadValue(values.Identifier, values.First());
            RaisePropertyChanged(() => Settings);

            var properties = Settings.BackingStorageKindForValue(values.Identifier);

            PersistSettingsAsync(properties)
                .ContinueWith(t =>
                {
                    // Rethrows a persist failure inside the continuation, so the notifications
                    // below are skipped and the faulted continuation passes the exception on to
                    // InterceptFailures.
                    t.GetAwaiter().GetResult();
                    RaisePropertyChanged(() => RelayFunctionValue);
                    RaisePropertyChanged(() => RelayHoldingTimeValue);
                    RaisePropertyChanged(() => Category);
                    RaisePropertyChanged(() => CanEditChannelHoldingTime);
                })
                .InterceptFailures();
        }

        protected override void RaiseChangeValueInteraction(SelectableValueContainer valueContainer)
        {
            // The category picker is built here instead of in the base: the collection is
            // prefilled with the channel's current category before the selection interaction is
            // raised.
            if (valueContainer.Identifier == CategoryIdentifier)
            {
                var value = new SelectableValueCollection(valueContainer);
                _settings.WriteChannelCategory(value, _channel.Category);

                _selectValueInteraction.Raise(value);
                return;
            }

            base.RaiseChangeValueInteraction(valueContainer);
        }

        /// <summary>
        /// Ignores the argument and always forwards true, so every caller persists, including the
        /// IsEnabled setter and renaming.
        /// </summary>
        protected override async Task<bool> PersistSettingsToModelAsync(bool persist = false)
        {
            return await base.PersistSettingsToModelAsync(true);
        }

        protected override PropertyBundle PropertiesToLoad
            => ChooseByChannel(
                PropertyBundle.WeltarioChannelOne,
                PropertyBundle.WeltarioChannelTwo);

        /// <summary>
        /// The sender becomes the container's payload alongside this channel's category identifier.
        /// </summary>
        private void TriggerChangeCategoryValue(object sender)
        {
            RaiseChangeValueInteraction(new SelectableValueContainer(CategoryIdentifier, sender));
        }

        /// <summary>
        /// True only when device settings may change and this channel's relay function is
        /// Tentative; TriggerChangeValue uses it to block holding-time edits.
        /// </summary>
        public bool CanEditChannelHoldingTime
            => CanChangeDeviceSettings
            && Relay.Function == RelayFunction.Tentative;
    }

    /// <summary>
    /// Wraps an IChannel as an item in a list of channel switches; toggling IsEnabled changes the
    /// shared channel object immediately but persists nothing.
    /// </summary>
    public class ChannelSwitchItemViewModel : BaseItemViewModel
    {
        private readonly IChannel _channel;

        /// <summary>
        /// Computed once in the constructor by comparing the channel name with a localized string,
        /// so a later rename does not update it.
        /// </summary>
        public readonly bool IsParcelPosition;

        #region Bindable Properties

        public bool IsEnabled
        {
            get => _channel.IsEnabled;
            set
            {
                if(_channel.IsEnabled != value)
                {
                    _channel.IsEnabled = value;
                    RaisePropertyChanged("IsEnabled");
                }
            }
        }

        public ChannelCategory Category => _channel.Category;

        public string Name => _channel.Name.ToString();

        private bool _canChangeIsEnabled;
        public bool CanChangeIsEnabled
        {
            get => _canChangeIsEnabled;
            // SetProperty raises a notification only when the value actually changes.
            set => SetProperty(ref _canChangeIsEnabled, value);
        }

        #endregion

        public ChannelSwitchItemViewModel(IChannel channel, bool canChangeIsEnabled = true)
        {
            Guard.NotNull(channel, nameof(channel));

            _channel = channel;

            CanChangeIsEnabled = canChangeIsEnabled;

            IsParcelPosition = _channel.Name.ToString().Equals(Strings.ChannelNameSilentdriveCHANNEL3);
        }
    }
}
