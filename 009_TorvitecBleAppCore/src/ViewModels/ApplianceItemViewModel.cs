/*
 * Presents one appliance as a list item with a three-value view state: all right, out of BLE
 * range, or no valid key. The state comes from the user's key access level and the connection
 * status, and it drives error text, an icon name and whether channels are enabled. The constructor
 * picks the first state, builds one ChannelItemViewModel per appliance channel sorted by priority,
 * and subscribes to connectivity property changes, appliance-service updates and proximity
 * messages, all of which feed back into State. Gate and battery values are copied from the
 * connectivity object into bindable properties and representations. Channel execution, drag
 * reordering with persistence and navigation to the detail page are exposed as commands, and
 * Dispose releases the connectivity object and the two stored subscriptions.
 */
using Torvitec.App.Core.BlueConnect;
using Torvitec.App.Core.BlueConnect.Api;
using Torvitec.App.Core.Input;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Commands;
using Torvitec.BleApp.Core.Events;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Messages;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Connectivity;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.ViewModels.TabOverview;
using Torvitec.Core;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.Plugin.Messenger;
using MvvmCross.WeakSubscription;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace Torvitec.BleApp.Core.ViewModels
{
    public class ApplianceItemViewModel : BaseItemViewModel, IComparable<ApplianceItemViewModel>, IApplianceHolder, IDisposable
    {
        /// <summary>
        /// AllRight is the first member, so it is the value _state holds before anything is
        /// assigned; a constructor path that sets no state leaves the item in AllRight.
        /// </summary>
        protected enum ViewState
        {
            AllRight,
            OutOfBleRange,
            NoValdiKey,
        }

        private readonly IAppliance _appliance;

        private readonly IAppliancesService _appliancesService;

        private readonly IKeyCollection _keyCollection;

        private readonly IMvxExtendedNavigationService _navigationService;

        private readonly IMvxIoCProvider _iocProvider;

        private readonly IMvxMessenger _messageBus;

        /// <summary>
        /// Stored so Dispose can end the appliance-service subscription; the message-bus token
        /// below is kept for the same reason.
        /// </summary>
        private IDisposable _knownDeviceUpdatedSubscription;

        private IDisposable _applianceEnteredProximitySubscription;

        /// <summary>
        /// Not readonly because Dispose sets it to null; members that read it, such as IsConnected
        /// and ToString, must not be used after disposal.
        /// </summary>
        private IApplianceConnectivity _connectivity;

        private UserAccessLevelItemViewModel _userAccessLevelInformation;

        private IMvxAsyncCommand<(IChannel channel, ChannelExecutionSource source)> _triggerRelayCommand;

        private System.Windows.Input.ICommand _showItemDetailsCommand;

        private IMvxAsyncCommand<(int oldPrio, int newPrio)> _reorderChannelsCommand;

        /// <summary>
        /// Kept sorted by ascending Priority; ReOrderDeviceChannelsListByPriority relies on that
        /// order to find the index range it shifts.
        /// </summary>
        public List<ChannelItemViewModel> DeviceChannels { get; } = new List<ChannelItemViewModel>();

        protected ViewState _state;

        private GateState _gateState;

        private BatteryStateModel _batteryStateModel;

        private GateRepresentation _gateRepresentation;

        private BatteryRepresentation _batteryRepresentation;

        public ApplianceItemViewModel(
            IAppliance appliance,
            IAppliancesService appliancesService,
            IApplianceConnectivity connectivity,
            IMvxExtendedNavigationService navigationService,
            IMvxIoCProvider iocProvider,
            IMvxMessenger messageBus,
            IKeyCollection keyCollection = null)
        {
            Guard.NotNull(appliance, nameof(appliance));
            Guard.NotNull(appliancesService, nameof(appliancesService));
            Guard.NotNull(connectivity, nameof(connectivity));
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(iocProvider, nameof(iocProvider));
            Guard.NotNull(messageBus, nameof(messageBus));

            _appliance = appliance;
            _appliancesService = appliancesService;
            _connectivity = connectivity;
            _navigationService = navigationService;
            _iocProvider = iocProvider;
            _messageBus = messageBus;

            // A missing key collection or an access level of NoValidKeys gives NoValdiKey.
            // Otherwise a disconnected appliance gives OutOfBleRange, and a connected one with a
            // valid key stays in the default AllRight. The two inner checks exclude each other, so
            // at most one of them assigns.
            if (keyCollection != null)
            {
                UserAccessLevelInformation = new UserAccessLevelItemViewModel(keyCollection);
                _keyCollection = keyCollection;

                if (UserAccessLevelInformation.AccessLevel == UserAccessLevel.NoValidKeys)
                {
                    State = ViewState.NoValdiKey;
                }

                if (!_connectivity.IsConnected && UserAccessLevelInformation.AccessLevel != UserAccessLevel.NoValidKeys)
                {
                    State = ViewState.OutOfBleRange;
                }
            }
            else
            {
                State = ViewState.NoValdiKey;
            }

            // Connection, gate and battery changes on the connectivity object all arrive at
            // OnIsConnectedChanged; the weak subscription means the connectivity object holds no
            // strong reference to this view model.
            _connectivity.WeakSubscribe(OnIsConnectedChanged);

            // State has already been chosen, so the ChangeChannelActivation call inside its setter
            // ran over an empty list; the next line applies the enablement to the channels created
            // here.
            SetChannelViewModels(_appliance.Channels);
            DeviceChannels.ForEach(c => c.IsEnabled = ChannelsAreVisible);
            _knownDeviceUpdatedSubscription = _appliancesService.WeakSubscribe<IAppliancesService, ApplianceUpdatedEventArgs>(
                "KnownDeviceUpdated",
                OnKnownDeviceUpdated);
            // The returned token is stored so that Dispose can end the subscription.
            _applianceEnteredProximitySubscription = _messageBus.Subscribe<ApplianceEnteredProximityMessage>(ApplianceEnteredProximity);
            // The gate fields are set directly rather than through GateState, so no change
            // notifications fire during construction; the battery model stays null until
            // connectivity reports one.
            _gateState = _connectivity.GateState;
            _gateRepresentation = GateRepresentation.FromGateState(GateType, _gateState);
        }

        private void ApplianceEnteredProximity(ApplianceEnteredProximityMessage message)
        {
            // Proximity messages arrive for every appliance; only one whose appliance equals this
            // item's triggers a refresh.
            if (message.Appliance.Equals(_appliance))
            {
                UpdateViewState();
            }
        }

        private void OnKnownDeviceUpdated(object sender, ApplianceUpdatedEventArgs e)
        {
            // A null UserAccessLevelInformation counts as NoValidKeys. A valid key with a live
            // connection gives AllRight, and no valid key gives NoValdiKey. A valid key while
            // disconnected leaves State unchanged.
            if ((UserAccessLevelInformation?.AccessLevel ?? UserAccessLevel.NoValidKeys) != UserAccessLevel.NoValidKeys &&
                IsConnected && State != ViewState.AllRight)
            {
                State = ViewState.AllRight;
            }

            if ((UserAccessLevelInformation?.AccessLevel ?? UserAccessLevel.NoValidKeys) == UserAccessLevel.NoValidKeys &&
                State != ViewState.NoValdiKey)
            {
                State = ViewState.NoValdiKey;
            }
        }

        IAppliance IApplianceHolder.Appliance => _appliance;

        /// <summary>
        /// Each command is created on first access and cached, so every binding receives the same
        /// instance.
        /// </summary>
        public System.Windows.Input.ICommand ShowItemDetailsCommand => _showItemDetailsCommand ?? (_showItemDetailsCommand = new MvxAsyncCommand(TriggerShowItemDetails));

        public IMvxAsyncCommand<(int oldPrio, int newPrio)> ReorderChannelsCommand => _reorderChannelsCommand ?? (_reorderChannelsCommand = new MvxAsyncCommand<(int oldPrio, int newPrio)>(TriggerReorderChannelsAsync));

        /// <summary>
        /// Concurrent executions are allowed, so one channel's running action does not block the
        /// command for another channel. SetChannelViewModels reads this property, which creates the
        /// single command shared by every channel view model.
        /// </summary>
        public IMvxAsyncCommand<(IChannel channel, ChannelExecutionSource source)> TriggerRelayCommand => _triggerRelayCommand ?? (_triggerRelayCommand = new MvxAsyncCommand<(IChannel channel, ChannelExecutionSource source)>(TriggerRelay, allowConcurrentExecutions: true));

        public string DeviceName => _appliance.Name.ToString();

        /// <summary>
        /// Builds a new filtered list on every read, so a binding sees changes only after
        /// NotifyChannelsChanged raises this property.
        /// </summary>
        public List<ChannelItemViewModel> VisibleDeviceChannels => DeviceChannels.Where(c => c.IsVisible).ToList();

        protected ViewState State
        {
            get => _state;
            private set
            {
                // SetProperty returns false for an unchanged value, so the dependent notifications
                // and the channel re-enabling run only on an actual transition.
                if (SetProperty(ref _state, value))
                {
                    RaisePropertyChanged(() => ShowErrorHints);
                    RaisePropertyChanged(() => ErrorText);
                    RaisePropertyChanged(() => IconName);
                    RaisePropertyChanged(() => ChannelsAreVisible);
                    RaisePropertyChanged(() => GateStateVisible);
                    ChangeChannelActivation();
                }
            }
        }

        public UserAccessLevelItemViewModel UserAccessLevelInformation
        {
            get => _userAccessLevelInformation;
            private set => SetProperty(ref _userAccessLevelInformation, value);
        }

        public bool IsConnected => _connectivity.IsConnected;

        public bool ChannelsAreVisible => _state == ViewState.AllRight;

        public bool ShowErrorHints => _state != ViewState.AllRight;

        /// <summary>
        /// For NoValdiKey the key summary is shown, falling back to an empty string when the item
        /// was built without a key collection; any state not listed also yields an empty string.
        /// </summary>
        public string ErrorText
        {
            get
            {
                switch (_state)
                {
                    case ViewState.AllRight:
                        return string.Empty;
                    case ViewState.NoValdiKey:
                        return _userAccessLevelInformation?.Summary ?? string.Empty;
                    case ViewState.OutOfBleRange:
                        return Strings.DeviceNotInRange;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Each state maps to an image resource name, and any value not listed falls back to the
        /// AllRight icon.
        /// </summary>
        public string IconName
        {
            get
            {
                switch (_state)
                {
                    case ViewState.AllRight:
                        return "ic_ok";
                    case ViewState.NoValdiKey:
                        return "ic_nokey_black_36dp";
                    case ViewState.OutOfBleRange:
                        return "ic_out_of_ble_range";
                }
                return "ic_ok";
            }
        }

        public IAppliance Appliance => _appliance;

        public bool Represents(IAppliance appliance)
        {
            Guard.NotNull(appliance, nameof(appliance));
            return _appliance.Equals(appliance);
        }

        /// <summary>
        /// Matches on DeviceId alone, so a different appliance object carrying the same id also
        /// counts as represented.
        /// </summary>
        public bool Represents(SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces.IDevice device)
        {
            Guard.NotNull(device, nameof(device));
            return _appliance.DeviceId.Equals(device.DeviceId);
        }

        public GateState GateState
        {
            get => _gateState;
            private set
            {
                // On a real change, visibility and the percentage text are refreshed, and a new
                // GateRepresentation is derived from the configured gate type and the new state.
                if (SetProperty(ref _gateState, value))
                {
                    RaisePropertyChanged(() => GateStateVisible);
                    RaisePropertyChanged(() => GateClosingProgress);
                    GateParameters = GateRepresentation.FromGateState(GateType, _gateState);
                }
            }
        }

        public BatteryStateModel BatteryStateModel
        {
            get => _batteryStateModel;
            private set
            {
                if (SetProperty(ref _batteryStateModel, value))
                {
                    RaisePropertyChanged(() => BatteryStateVisible);
                    BatteryParameters = BatteryRepresentation.FromBatteryStateModel(_batteryStateModel);
                }
            }
        }

        /// <summary>
        /// A progress value of 40, for example, is shown as "40%".
        /// </summary>
        public string GateClosingProgress => $"{_gateState.GateClosingProgress}%";

        public GateType GateType
        {
            get
            {
                // Only these two configuration types carry a gate type; any other configuration,
                // including null, falls back to OperatorGateType.DefaultGateTypeValue.
                if (_appliance.UserConfiguration is SupraMatic4ApplianceUserConfiguration supraMatic4ApplianceUserConfiguration)
                {
                    return supraMatic4ApplianceUserConfiguration.GateType;
                }

                if (_appliance.UserConfiguration is SilentDrive2ApplianceUserConfiguration silentDrive2ApplianceUserConfiguration)
                {
                    return silentDrive2ApplianceUserConfiguration.GateType;
                }

                return OperatorGateType.DefaultGateTypeValue;
            }
        }

        public GateRepresentation GateParameters
        {
            get => _gateRepresentation;
            private set
            {
                // An equal representation under the type's == operator returns before SetProperty,
                // so it raises no PropertyChanged.
                if (value == _gateRepresentation)
                    return;

                SetProperty(ref _gateRepresentation, value);
            }
        }

        public BatteryRepresentation BatteryParameters
        {
            get => _batteryRepresentation;
            private set
            {
                if (value == _batteryRepresentation)
                    return;

                SetProperty(ref _batteryRepresentation, value);
            }
        }

        public bool GateStateVisible => _gateState != GateState.None && _state == ViewState.AllRight;

        /// <summary>
        /// The null check covers the state before connectivity first reports a battery model; both
        /// indicators also require AllRight.
        /// </summary>
        public bool BatteryStateVisible => _batteryStateModel != null && _batteryStateModel != BatteryStateModel.None && _state == ViewState.AllRight;

        public int CompareTo(ApplianceItemViewModel other)
        {
            // A null other sorts after this item. Non-null items compare by appliance Position, so
            // an item at position 2 comes before one at position 5.
            if (other is null)
            {
                return -1;
            }
            var comparer = new ApplianceItemViewModelComparer();
            return comparer.Compare(this, other);
        }

        public override string ToString()
        {
            string connectionState = _connectivity.IsConnected ? "connected" : "disconnected";
            return $"{_appliance} is {connectionState}";
        }

        public void Dispose()
        {
            // Each step null-checks, so a second call to Dispose does nothing further.
            _connectivity?.DisposeIfDisposable();
            _connectivity = null;

            _knownDeviceUpdatedSubscription?.Dispose();
            _knownDeviceUpdatedSubscription = null;

            _applianceEnteredProximitySubscription?.Dispose();
            _applianceEnteredProximitySubscription = null;
        }

        /// <summary>
        /// Cool class to sort ChannelItemViewModels based on their priority property
        /// </summary>
        public class ChannelItemViewModelComparer : IComparer<ChannelItemViewModel>
        {
            /// <summary>
            /// Compare method to sort by Priority
            /// </summary>
            /// <param name="x"></param>
            /// <param name="y"></param>
            /// <returns>equal (0), &lt; (-1), &gt; (1)</returns>
            public int Compare(ChannelItemViewModel x, ChannelItemViewModel y)
            {
                return x.Priority.CompareTo(y.Priority);
            }
        }

        public class ApplianceItemViewModelComparer : IComparer<ApplianceItemViewModel>
        {
            public int Compare(ApplianceItemViewModel x, ApplianceItemViewModel y)
            {
                // Orders items by ascending appliance Position.
                return x.Appliance.Position.CompareTo(y.Appliance.Position);
            }
        }

        /// <summary>
        /// Runs the channel's action through ExecuteChannelAsyncCommand, wrapped in a
        /// TaskExceptionDisplay that is built from the IoC provider on each call. An escaping
        /// exception is held until the access level has been re-read, so a failed run still updates
        /// the UI. It is then rethrown through ExceptionDispatchInfo, which keeps its original
        /// stack trace.
        /// </summary>
        public async Task TriggerRelay((IChannel channel, ChannelExecutionSource source) arg)
        {
            Guard.NotNull(arg.channel, "channel");

            var request = new ExecuteChannelAsyncCommand.Request(_appliance, arg.channel.Action, arg.source);
            var command = CommandFactory.Default.Create<ExecuteChannelAsyncCommand>();

            Exception exception = null;
            try
            {
                await _iocProvider.IoCConstruct<TaskExceptionDisplay>().HandleExceptionsAsync(()
                    => command.ExecuteAsync(request)).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            // Bindings re-read the key summary after every execution attempt, whether it succeeded
            // or not, and a NoValidKeys level then moves the item to NoValdiKey.
            await RaisePropertyChanged(() => UserAccessLevelInformation).ConfigureAwait(false);
            if (UserAccessLevelInformation.AccessLevel == UserAccessLevel.NoValidKeys)
            {
                State = ViewState.NoValdiKey;
            }

            if (exception != null)
            {
                ExceptionDispatchInfo.Capture(exception).Throw();
            }
        }

        private void SetChannelViewModels(IList<IChannel> channels)
        {
            // A null channel list leaves DeviceChannels empty. Each channel view model shares the
            // connectivity object and TriggerRelayCommand, and the list is sorted by priority once
            // all of them are added.
            if (channels is null)
            {
                return;
            }
            DeviceChannels.AddRange(channels.Select(channel => new ChannelItemViewModel(channel, _connectivity, TriggerRelayCommand)));
            ReSortDeviceChannelsList();
        }

        private void ChangeChannelActivation()
        {
            foreach (var channelViewModel in DeviceChannels)
            {
                // Channels are enabled only in AllRight. RaiseAllPropertiesChanged then notifies
                // every property of this view model, not only those the State setter raised.
                channelViewModel.IsEnabled = ChannelsAreVisible;
            }
            this.RaiseAllPropertiesChanged();
        }

        private void ReSortDeviceChannelsList()
        {
            // List.Sort is not stable, so channels with equal Priority can end up in either order
            // relative to each other.
            DeviceChannels.Sort(comparer: new ChannelItemViewModelComparer());
        }

        private async Task TriggerShowItemDetails()
        {
            var viewModelParameter = new ApplianceParameter(_appliance);

            await _navigationService.Navigate<TabOverviewViewModel, ApplianceParameter>(viewModelParameter).ConfigureAwait(false);
        }

        private async Task TriggerReorderChannelsAsync((int oldPrio, int newPrio) arg)
        {
            // Priorities are rewritten in memory, the list is re-sorted and both channel lists are
            // announced before persisting, so the UI reflects the new order even if persisting
            // fails.
            ReOrderDeviceChannelsListByPriority(arg.oldPrio, arg.newPrio);
            ReSortDeviceChannelsList();
            NotifyChannelsChanged();

            await _appliancesService.PersistKnownDeviceAsync(_appliance).ConfigureAwait(false);
        }

        /// <summary>
        /// Moves the channel at oldPrio to newPrio and shifts the channels between them by one
        /// slot. Moving a channel up, with priorities A1 B2 C3 D4, oldPrio 4 and newPrio 2: B takes
        /// 3, C takes 4 and D takes 2, which sorts to A D B C.
        /// </summary>
        private void ReOrderDeviceChannelsListByPriority(int oldPrio, int newPrio)
        {
            int indexOldPrio = 0;
            int indexNewPrio = 0;

            if (newPrio < oldPrio)
            {
                indexNewPrio = DeviceChannels.FindIndex(c => c.Priority == newPrio);
                indexOldPrio = DeviceChannels.FindIndex(c => c.Priority == oldPrio);

                // If either priority is missing from the list, this throws before any priority is
                // changed.
                if (indexOldPrio < 0 || indexNewPrio < 0)
                {
                    throw new IndexOutOfRangeException("Could not find Channel for given Priority");
                }

                for (int i = indexNewPrio; i <= indexOldPrio; i++)
                {
                    if (i != indexOldPrio)
                    {
                        DeviceChannels[i].Priority = DeviceChannels[i + 1].Priority;
                    }
                    else
                    {
                        DeviceChannels[i].Priority = newPrio;
                    }
                }
            }
            else
            {
                // Here indexOldPrio holds the position of newPrio and indexNewPrio holds that of
                // oldPrio, so the loop still runs from the lower index to the higher. With A1 B2
                // C3 D4, oldPrio 2 and newPrio 4: B takes 4, C takes 2 and D takes 3, which sorts
                // to A C D B. Equal priorities give one matching index, and that channel keeps its
                // value.
                indexOldPrio = DeviceChannels.FindIndex(c => c.Priority == newPrio);
                indexNewPrio = DeviceChannels.FindIndex(c => c.Priority == oldPrio);

                if (indexOldPrio < 0 || indexNewPrio < 0)
                {
                    throw new IndexOutOfRangeException("Could not find Channel for given Priority");
                }

                // curr carries each earlier slot's priority down the range, so every later channel
                // takes the priority of the channel before it.
                int curr = DeviceChannels[indexNewPrio].Priority;
                for (int i = indexNewPrio; i <= indexOldPrio; i++)
                {                    
                    if (i != indexNewPrio)
                    {
                        var next = DeviceChannels[i].Priority;
                        DeviceChannels[i].Priority = curr;
                        curr = next;
                    }
                    else
                    {
                        curr = DeviceChannels[i].Priority;
                        DeviceChannels[i].Priority = newPrio;
                    }
                }
            }
        }

        /// <summary>
        /// Receives every connectivity property change, not only changes to the connection flag.
        /// </summary>
        private void OnIsConnectedChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_connectivity.IsConnected))
            {
                // Without a valid key the connection status does not alter State. Gate and battery
                // are reset on the connectivity object, and the GateState and BatteryStateModel
                // branches below copy those values into this view model when later notifications
                // report them.
                if (State == ViewState.NoValdiKey)
                {
                    _connectivity.GateState = GateState.None;
                    _connectivity.BatteryStateModel = BatteryStateModel.None;
                }
                else
                {
                    if (IsConnected)
                    {
                        State = ViewState.AllRight;
                    }
                    else
                    {
                        _connectivity.GateState = GateState.None;
                        _connectivity.BatteryStateModel = BatteryStateModel.None;
                        State = ViewState.OutOfBleRange;
                    }
                }
            }
            else if (e.PropertyName == nameof(_connectivity.GateState))
            {
                GateState = _connectivity.GateState;
            }
            else if (e.PropertyName == nameof(_connectivity.BatteryStateModel))
            {
                BatteryStateModel = _connectivity.BatteryStateModel;
            }

            // Raised after every connectivity notification, whatever property changed.
            RaisePropertyChanged(() => IsConnected);
            RaisePropertyChanged(() => ShowErrorHints);
        }

        public void UpdateViewState()
        {
            // Hetsbt has no device connectivity, thus there is no need to update the view state
            if (_appliance.UserConfiguration is HetsbtApplianceUserConfiguration)
                return;

            // A disconnected appliance, or one without a valid key, has only its gate state reset
            // here, not its battery model as in OnIsConnectedChanged.
            if (State != ViewState.NoValdiKey)
            {
                if (IsConnected)
                {
                    State = ViewState.AllRight;
                    GateState = _connectivity.GateState;
                }
                else
                {
                    _connectivity.GateState = GateState.None;
                    State = ViewState.OutOfBleRange;
                }
            }
            else
            {
                _connectivity.GateState = GateState.None;
            }

            // Only visible channels are updated, and they receive this view model's own
            // _gateState, which the connected branch has just refreshed from connectivity.
            VisibleDeviceChannels.ForEach(channelItemViewModel =>
            channelItemViewModel.UpdateViewState(_gateState));
        }

        /// <summary>
        /// Call after changing DeviceChannels or a channel's IsVisible, because
        /// VisibleDeviceChannels is recomputed only when bindings re-read it.
        /// </summary>
        public void NotifyChannelsChanged()
        {
            RaisePropertyChanged(() => DeviceChannels);
            RaisePropertyChanged(() => VisibleDeviceChannels);
        }
    }
}
