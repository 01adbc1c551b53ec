/*
 * Keeps a bindable list of nearby Bluetooth devices that can be connected, plus optional mock
 * devices, and connects to the one the user taps. The constructor starts a discovery session. Its
 * found and lost events are passed to the main thread, filtered, and turned into list entries,
 * with real devices placed ahead of mock entries. Initialize refreshes Bluetooth availability and,
 * when the persisted flag allows it, appends the mocks after a short delay. The toggle command
 * flips that flag and adds or removes the mocks. Dispose detaches the event handlers before
 * disposing the discoverer, the entries and the availability model.
 */
using Acr.UserDialogs;
using Torvitec.App.Core.BlueConnect.Api;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.BlueConnect.Api.Devices.Connection;
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Input;
using Torvitec.App.Core.Services;
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.Bluetooth;
using Torvitec.BlueControl.Core.Commands;
using Torvitec.BlueControl.Core.Connection;
using Torvitec.BlueControl.Core.Configurations;
using Torvitec.BlueControl.Core.Discovery.Storage;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.ViewModels.Headers;
using JetBrains.Annotations;
using Torvitec.Core;
using Torvitec.Core.Linq;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.API.Devices.Info;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Torvitec.BlueControl.Core.Discovery
{
    /// <summary>
    ///   Represents the <see cref="PageViewModel"/> for the scanning of BlueConnect-devices in the area.
    /// </summary>
    /// <seealso cref="PageViewModel"/>
    /// <seealso cref="IHeaderSupporting{THeaderViewModel}"/>
    public class DiscoverDevicesInRangeViewModel : PageViewModel, IHeaderSupporting<HeaderViewModel>
    {
        private readonly IUserDialogs _userDialogs;
        private readonly IMvxNavigationService _navigationService;
        private readonly IVibrationService _vibrationService;
        private readonly IDeviceExplorerProvider _deviceExplorerProvider;
        private readonly IMockDeviceDiscoveryPersistenceService _mockDeviceDiscoveryPersistenceService;
        private readonly IMvxLog _logger;
        /// <summary>
        /// Owned by this view model from construction onward and disposed in Dispose.
        /// </summary>
        private readonly IDeviceDiscoverer _discoverer;
        /// <summary>
        /// A snapshot of the build-time mock list, taken once in the constructor.
        /// </summary>
        private readonly IReadOnlyList<DiscoverableMockDevice> _mockConfigurations;
        /// <summary>
        /// Real devices sit before mock entries, which are appended at the end. Entries are matched
        /// by the model's DeviceId.
        /// </summary>
        private readonly MvxObservableCollection<DeviceInRangeViewModel> _deviceViewModels = new MvxObservableCollection<DeviceInRangeViewModel>();

        /// <summary>
        /// Both commands are created on first access and then reused.
        /// </summary>
        private IMvxAsyncCommand<DeviceInRangeViewModel>? _itemClickResultCommand;
        private ICommand? _toggleDisplayMocksCommand;
        /// <summary>
        ///   Gets the devices currently in the range of the device.
        /// </summary>
        public IReadOnlyList<DeviceInRangeViewModel> DeviceViewModels => _deviceViewModels;
        /// <summary>
        ///   Gets the delay before the mock devices are added to the list.
        /// </summary>
        public static readonly TimeSpan DelayMockDiscovery = TimeSpan.FromSeconds(1.5);

        /// <summary>
        ///   Gets the command to handle the cell_item_selected-event.
        /// </summary>
        public IMvxAsyncCommand<DeviceInRangeViewModel> ItemClickResultCommand => _itemClickResultCommand ?? (_itemClickResultCommand = new MvxAsyncCommand<DeviceInRangeViewModel>(TriggerItemClickResult));
        /// <summary>
        ///   Gets the command to toggle between hiding/showing mock-devices in the listview.
        /// </summary>
        public ICommand ToggleDisplayMocksCommand => _toggleDisplayMocksCommand ?? (_toggleDisplayMocksCommand = new MvxCommand(ToggleDisplayMocks));
        /// <summary>
        ///   Gets a value indicating whether any items are currently contained within the device list that is managed or not.
        /// </summary>
        public bool HasItems => _deviceViewModels.Count > 0;
        /// <summary>
        ///   Gets the <see cref="HeaderViewModel"/> that contains the needed informations for this <see cref="PageViewModel"/>.
        /// </summary>
        /// <seealso cref="HeaderViewModel"/>
        public HeaderViewModel HeaderViewModel { get; }

        /// <summary>
        /// Set to null in Dispose, so it is only usable until then.
        /// </summary>
        public BleAvailabilityViewModel BleAvailability { get; private set; }
        /// <summary>
        ///   Gets the message when the ble-discovery is not possible due to no available bluetooth.
        /// </summary>
        public string BleUnavailableMessage => Strings.NoScanWithoutBluetooth;
        /// <summary>
        ///   Gets a value indicating whether to include or exclude mock devices in the <see cref="DeviceViewModels"/>.
        /// </summary>
        public bool ShouldDisplayMocks => _mockDeviceDiscoveryPersistenceService.ShouldDiscover();
        /// <summary>
        ///   Initializes a new instance of the <see cref="DiscoverDevicesInRangeViewModel"/> class.
        /// </summary>
        /// <param name="userDialogs">The dialog service.</param>
        /// <param name="navigationService">The navigation service to perform navigation like "next page"/"back button".</param>
        /// <param name="vibrationService">The service to handle vibrations.</param>
        /// <param name="deviceExplorerProvider">The provider to access different services related to the explorer of devices.</param>
        /// <param name="mockDeviceDiscoveryPersistenceService">The service to manage whether to included or exclude mock-devices.</param>
        /// <param name="iocProvider">The provider to create dependency injected types.</param>
        /// <param name="logProvider">The provider for logging.</param>
        public DiscoverDevicesInRangeViewModel([NotNull] IUserDialogs userDialogs, [NotNull] IMvxNavigationService navigationService, [NotNull] IVibrationService vibrationService, [NotNull] IDeviceExplorerProvider deviceExplorerProvider, [NotNull] IMockDeviceDiscoveryPersistenceService mockDeviceDiscoveryPersistenceService, [NotNull] IMvxIoCProvider iocProvider, [NotNull] IMvxLogProvider logProvider)
        {
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(vibrationService, nameof(vibrationService));
            Guard.NotNull(deviceExplorerProvider, nameof(deviceExplorerProvider));
            Guard.NotNull(mockDeviceDiscoveryPersistenceService, nameof(mockDeviceDiscoveryPersistenceService));
            Guard.NotNull(iocProvider, nameof(iocProvider));
            Guard.NotNull(logProvider, nameof(logProvider));

            _logger = logProvider.GetLogFor<DiscoverDevicesInRangeViewModel>();

            _userDialogs = userDialogs;
            _navigationService = navigationService;
            _vibrationService = vibrationService;
            _deviceExplorerProvider = deviceExplorerProvider;
            _mockDeviceDiscoveryPersistenceService = mockDeviceDiscoveryPersistenceService;

            // Discovery starts at construction rather than in Initialize, so devices found while
            // the page is still initializing already reach the list.
            _discoverer = _deviceExplorerProvider.Discovery.StartDiscovery();
            _discoverer.DeviceFound += OnDeviceFound;
            _discoverer.DeviceLost += OnDeviceLost;
            _mockConfigurations = BuildConfigurations.DiscoverableMockDevices.ToReadOnlyList();

            Title = Strings.DevicesInRangeTitle;
            Caption = Strings.DevicesInRangeSubheader;

            // The header gets an empty title and only the caption.
            HeaderViewModel = new HeaderViewModel(string.Empty, Caption);
            // Built through the IoC provider so that its own dependencies are injected.
            BleAvailability = iocProvider.IoCConstruct<BleAvailabilityViewModel>();
        }

        public override async Task Initialize()
        {
            // Availability is refreshed before the mocks are scheduled and before base
            // initialization.
            await BleAvailability.UpdateAsync().ConfigureAwait(false);

            if (_mockDeviceDiscoveryPersistenceService.ShouldDiscover())
            {
                try
                {
                    // If the page token is cancelled during the delay, the OnlyOnRanToCompletion
                    // continuation is cancelled too. Awaiting it then throws a
                    // TaskCanceledException, which the catch below turns into a debug log, and no
                    // mocks are added.
                    await Task.Delay(DelayMockDiscovery, PageCancellationToken)
                    .ContinueWith(_ =>
                    {
                        // Runs on the default task scheduler, so the collection change is passed
                        // to the UI thread here.
                        InvokeOnMainThread(AddMocksToDeviceList);
                    }, PageCancellationToken, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.Default)
                            .ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    _logger.Debug("Adding mocks has been cancelled.");
                }
            }

            // Runs only after the mock delay or its cancellation, so with mocks enabled base
            // initialization waits about 1.5 seconds.
            await base.Initialize().ConfigureAwait(false);
        }

        /// <summary>
        ///   Releases the unmanaged resources used by the <see cref="DiscoverDevicesInRangeViewModel"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing"> <see langword="true" /> to release both managed and unmanaged resources; <see langword="false" /> to release only unmanaged resources. </param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Handlers are detached before the discoverer is disposed, so later found or lost
            // events no longer call into this instance.
            _discoverer.DeviceFound -= OnDeviceFound;
            _discoverer.DeviceLost -= OnDeviceLost;
            _discoverer.Dispose();

            // Entries are disposed but stay in the collection.
            foreach (var item in _deviceViewModels)
            {
                item.Dispose();
            }

            // The property is cleared right after disposal, and the null check lets a second call
            // skip it.
            BleAvailability?.Dispose();
            BleAvailability = null;
        }

        private void OnDeviceFound(object sender, DeviceEventArgs e)
        {
            var device = e.Device;
            // The filter runs inside the main-thread callback, so the duplicate check and the
            // insertion happen together there. Two quick events for the same DeviceId therefore
            // cannot both add an entry.
            InvokeOnMainThread(() =>
            {
                if (ShouldInclude(device))
                {
                    Include(device);
                }
            });
        }

        private bool ShouldInclude(IDevice device)
        {
            // Mock devices reported by the discoverer are skipped, because mocks enter the list
            // only through AddMocksToDeviceList. Devices already listed under the same DeviceId
            // are skipped too.
            return device is not IMockDevice && IsConnectable(device) && !IsIncluded(device);
        }

        private static bool IsConnectable(IDevice device)
        {
            // Only these three products are accepted, the same ones WellknownControl lists. Any
            // other product value is left out.
            return device.BluetoothService.Product switch
            {
                Product.ST_560 => true,
                Product.ST_545 => true,
                Product.ST_560_DOCK_LEVELLER => true,
                _ => false
            };
        }

        private bool IsIncluded(IDevice device)
        {
            return _deviceViewModels.Any(d => d.Model.DeviceId == device.DeviceId);
        }

        private void Include(IDevice device)
        {
            var insertionIndex = NextInsertionIndex();

            _deviceViewModels.Insert(insertionIndex, new ConnectableDeviceViewModel(device));

            // HasItems changes only when the list goes from empty to one entry, so other
            // insertions raise nothing.
            if (_deviceViewModels.Count == 1)
            {
                RaisePropertyChanged(() => HasItems);
            }
        }

        /// <summary>
        /// Returns the index of the first mock entry, so real devices stay ahead of mocks, or 0
        /// when there are none. With [A, B, M1], a new device C lands at index 2, giving [A, B, C,
        /// M1]. With [A, B], it lands at 0, giving [C, A, B].
        /// </summary>
        private int NextInsertionIndex()
        {
            for (var index = 0; index < _deviceViewModels.Count; index++)
            {
                if (_deviceViewModels[index].Model is IMockDevice)
                {
                    return index;
                }
            }

            return 0;
        }

        private void OnDeviceLost(object sender, DeviceEventArgs e)
        {
            var device = e.Device;
            // Mocks are ignored here because they leave the list only through the toggle command.
            // This check runs before switching to the main thread.
            if (device is IMockDevice)
            {
                return;
            }

            InvokeOnMainThread(() =>
            {
                // Looks up the entry by DeviceId. A device that was never listed, such as one with
                // a filtered product, yields null and changes nothing.
                var labelItem = FindItemFor(device);
                if (labelItem != null)
                {
                    Remove(labelItem);
                }
            });
        }

        private DeviceInRangeViewModel? FindItemFor(IDevice device)
        {
            return _deviceViewModels.FirstOrDefault(d => d.Model.DeviceId == device.DeviceId);
        }

        private void Remove(DeviceInRangeViewModel labelItem)
        {
            _deviceViewModels.Remove(labelItem);

            // Mirrors Include: HasItems is raised only when the last entry is removed.
            if (_deviceViewModels.Count == 0)
            {
                RaisePropertyChanged(() => HasItems);
            }
        }

        private Task TriggerItemClickResult(DeviceInRangeViewModel item)
        {
            // Selecting an item connects using the entry's underlying device, and the async
            // command awaits the returned task.
            return ConnectToDeviceAsync(item.Model);
        }

        private void ToggleDisplayMocks()
        {
            // The new state is the inverse of the stored one. The list is updated before the state
            // is persisted, and ShouldDisplayMocks is raised last because it reads the stored
            // value.
            var shouldDiscoverMocksState = !_mockDeviceDiscoveryPersistenceService.ShouldDiscover();
            if (shouldDiscoverMocksState)
            {
                AddMocksToDeviceList();
            }
            else
            {
                RemoveMocksFromDeviceList();
            }

            _mockDeviceDiscoveryPersistenceService.PersistState(shouldDiscoverMocksState);
            RaisePropertyChanged(() => ShouldDisplayMocks);
        }

        private async Task ConnectToDeviceAsync(IDevice device)
        {
            try
            {
                var signInCommand = CommandFactory.Default.Create<ConnectToDeviceAsyncCommand>();
                // The connection factory is built from the explorer provider and the device id
                // only, not from the IDevice instance.
                IDeviceConnectionFactory deviceFactory = DeviceConnectionFactory.ForDeviceId(_deviceExplorerProvider, device.DeviceId);
                // The loading indicator is shown before the connect attempt. It is hidden after
                // success and after a ConnectionFailedException.
                _userDialogs.ShowLoading(Strings.CommonConnecting);

                // The page closes itself only when the command reports that it navigated;
                // otherwise the user stays on the list.
                if ((await signInCommand.ExecuteForResultAsync(deviceFactory).ConfigureAwait(false)).Navigated())
                {
                    await _navigationService.Close(this).ConfigureAwait(false);
                }

                _userDialogs.HideLoading();
            }
            catch (ConnectionFailedException ex)
            {
                // On a failed connection the phone vibrates, the loading indicator is hidden, and
                // the exception message is shown in an alert.
                await _vibrationService.VibrateAsync(VibrationIntent.Click).ConfigureAwait(false);
                _userDialogs.HideLoading();
                await _userDialogs.AlertAsync(ex.Message, Strings.ConnectFailedTitle).ConfigureAwait(false);
            }
        }

        private void AddMocksToDeviceList()
        {
            // A missing or empty mock configuration leaves the list and HasItems untouched.
            if (_mockConfigurations.IsNullOrEmpty())
            {
                return;
            }

            // Mocks whose token code cannot be resolved come back as null and are dropped. The
            // rest are appended at the end, where NextInsertionIndex expects them.
            var items = _mockConfigurations.Select(ViewModelForMock).WhereNotNull();
            _deviceViewModels.AddRange(items);

            RaisePropertyChanged(() => HasItems);
        }

        private void RemoveMocksFromDeviceList()
        {
            // ToArray takes a snapshot first, so the collection is not changed while it is being
            // enumerated. With no mocks, nothing is removed and nothing is raised.
            var mocks = _deviceViewModels.OfType<ConnectableMockDeviceViewModel>().ToArray();
            if (mocks.Any() == false)
            {
                return;
            }

            _deviceViewModels.RemoveItems(mocks);

            RaisePropertyChanged(() => HasItems);
        }

        private DeviceInRangeViewModel? ViewModelForMock(DiscoverableMockDevice mock)
        {
            try
            {
                // Resolves the mock from its token code without starting a new BLE scan. A
                // DeviceNotFoundException yields null, so one missing mock does not stop the
                // others.
                var device = _deviceExplorerProvider.DeviceExplorer.GetDeviceFromCodeScanWithoutNewBLEScan(mock.TokenCode);
                return new ConnectableMockDeviceViewModel(device, mock);
            }
            catch (DeviceNotFoundException)
            {
                return null;
            }
        }
    }
}
