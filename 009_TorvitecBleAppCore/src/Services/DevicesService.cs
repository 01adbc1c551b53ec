/*
 * Tracks Bluetooth devices reported by the device explorer, keeps the saved appliances with their
 * channels, and manages the explorer's key chain for those appliances. Each discovery goes through
 * NotifyDeviceFound, which pairs the device with a saved appliance or an UnknownAppliance
 * placeholder. It then records the device among the connected devices with a connectivity tracker
 * fed by broadcast changes, and publishes proximity messages; NotifyDeviceLost reverses this.
 * Saved appliances are loaded from the repository and channel storage into an observable list and
 * written back by the persist methods, which publish change messages. Teaching, key creation,
 * blocking and deletion use the key chain, and commands to a device are sent under the scanner's
 * command lock.
 */
using AmplitudeSharp;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Devices.BluetoothDevice;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.API.Devices.Info.DeviceData.DeviceService;
using SAL.BlueConnect.API.Devices.Register;
using SAL.BlueConnect.API.Keys;
using SAL.DynamicStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torvitec.App.Core.BlueConnect;
using Torvitec.App.Core.BlueConnect.Api;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.Calendar;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Extensions.System;
using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Core.Collections;
using Torvitec.BleApp.Core.Events;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Messages;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Connectivity;
using Torvitec.BleApp.Core.Models.Device;
using Torvitec.BleApp.Core.Models.Persistance;
using Torvitec.Core;
using Torvitec.Core.Collections.ObjectModel;
using Torvitec.Core.Threading;
using Torvitec.Core.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UTIL.Bluetooth;
using IDevice = SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces.IDevice;
using Info = SAL.BlueConnect.API.Devices.Info;
using KeyChainError = SAL.BlueConnect.API.Keys.KeyChainError;
using KeyType = SAL.BlueConnect.API.Keys.KeyType;
using KeyInfo = Torvitec.BleApp.Core.Models.KeyInfo;

namespace Torvitec.BleApp.Core.Services
{
    /// <summary>
    /// One instance serves as the scanner, appliance and key-chain service, so all three share the
    /// same connected-device list, known-appliance list and interaction lock.
    /// </summary>
    public class DevicesService : IDeviceScannerService,
        IAppliancesService,
        IKeyChainService
    {
        /// <summary>
        /// Validity window for admin access keys: a key created at 09:00 is valid until 09:00 the
        /// following day.
        /// </summary>
        private static readonly TimeSpan RootAccessKeyLifetime = TimeSpan.FromDays(1);

        private readonly IMvxMessenger _messageBus;
        private readonly IMvxLanguageBinder _languageBinder;
        private readonly IRepository<IAppliance> _applianceRepository;
        private readonly IDynamicStorageManager<PersistableChannel> _channelStorage;
        private readonly IKeyStorageService _keyStorageService;
        private readonly IApplianceConnectivityFactory _connectivityFactory;
        private readonly ILogger _logger;
        private readonly IMvxMainThreadAsyncDispatcher _mainThreadDispatcher;
        private readonly SAL.BlueConnect.API.Devices.IDeviceExplorer _deviceExplorer;
        private readonly Torvitec.App.Core.BlueConnect.Api.ContinuousScan _scanner;
        private readonly IMvxIoCProvider _iocProvider;
        /// <summary>
        /// Used in two ways: as a plain monitor via lock() for short in-memory changes to the
        /// collections, and through LockAsync for longer sequences that await I/O, such as
        /// teaching, deleting and persisting.
        /// </summary>
        private readonly AsyncLock _interactionLock = new AsyncLock();

        /// <summary>
        /// Devices currently in range, one entry per DeviceId; a rediscovered device replaces its
        /// entry in place rather than being appended again.
        /// </summary>
        private readonly MvxObservableCollection<IDevice> _connectedDevices =
            new MvxObservableCollection<SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces.IDevice>();

        /// <summary>
        /// Live gate and battery state per connected device, keyed by DeviceId; an entry is created
        /// when a device is first added and removed when it is lost.
        /// </summary>
        private readonly IDictionary<Guid, IApplianceConnectivity> _connectedDevicesConnectivityTracker =
            new Dictionary<Guid, IApplianceConnectivity>();

        /// <summary>
        /// Saved appliances; the suppressable collection lets a bulk replacement skip change
        /// notifications.
        /// </summary>
        private readonly SuppressableObservableCollection<IAppliance> _knownAppliances =
            new SuppressableObservableCollection<IAppliance>();

        /// <summary>
        /// Fetch currently in flight, shared by concurrent callers of FetchKnownDevicesAsync and
        /// reset to null once it finishes.
        /// </summary>
        private Task _knownDevicesFetchTask;

        public DevicesService(
            IMvxMessenger messageBus,
            IMvxLanguageBinder languageBinder,
            IRepository<IAppliance> applianceRepository,
            IDynamicStorageManager<PersistableChannel> channelStorage,
            IKeyStorageService keyStorageService,
            IApplianceConnectivityFactory connectivityFactory,
            ILogger logger,
            IMvxMainThreadAsyncDispatcher mainThreadDispatcher,
            IDeviceExplorerProvider deviceExplorerProvider,
            IMvxIoCProvider iocProvider)
        {
            // Every dependency is required; a null argument fails construction before any field or
            // event subscription is set up.
            Guard.NotNull(messageBus, nameof(messageBus));
            Guard.NotNull(languageBinder, nameof(languageBinder));
            Guard.NotNull(applianceRepository, nameof(applianceRepository));
            Guard.NotNull(channelStorage, nameof(channelStorage));
            Guard.NotNull(keyStorageService, nameof(keyStorageService));
            Guard.NotNull(connectivityFactory, nameof(connectivityFactory));
            Guard.NotNull(logger, nameof(logger));
            Guard.NotNull(mainThreadDispatcher, nameof(mainThreadDispatcher));
            Guard.NotNull(deviceExplorerProvider, nameof(deviceExplorerProvider));
            Guard.NotNull(iocProvider, nameof(iocProvider));

            _messageBus = messageBus;
            _languageBinder = languageBinder;
            _applianceRepository = applianceRepository;
            _channelStorage = channelStorage;
            _keyStorageService = keyStorageService;
            _connectivityFactory = connectivityFactory;
            _logger = logger;
            _mainThreadDispatcher = mainThreadDispatcher;
            _iocProvider = iocProvider;

            // Consumers get read-only views over the private collections, so additions and
            // removals stay inside this service and under its locks.
            ConnectedDevices =
                new ReadOnlyObservableList<SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces.IDevice>(
                    _connectedDevices);
            KnownDevices = new ReadOnlyObservableList<IAppliance>(_knownAppliances);

            _deviceExplorer = deviceExplorerProvider.DeviceExplorer;
            // Every device the explorer reports enters the service through this handler and
            // NotifyDeviceFound.
            _deviceExplorer.OnDeviceFound += OnExplorerFoundDevice;
            // The scanner is built through the IoC container, which supplies its own dependencies.
            _scanner = iocProvider.IoCConstruct<ContinuousScan>();
            // Key-chain creation and blocking events are forwarded to the message bus for the
            // service's whole lifetime.
            RegisterKeyChainEventDispatcher();
        }

        /// <summary>
        /// Raised after a known appliance is refreshed by a discovery or written by a persist call;
        /// the args also tell whether channels changed.
        /// </summary>
        public event EventHandler<ApplianceUpdatedEventArgs> KnownDeviceUpdated;

        public ReadOnlyObservableList<SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces.IDevice>
            ConnectedDevices { get; }

        public ReadOnlyObservableList<IAppliance> KnownDevices { get; }

        /// <summary>
        /// Loads synchronously on the calling thread and replaces the known list without raising
        /// collection events.
        /// </summary>
        public void FetchKnownDevicesBlocking()
        {
            DoFetchKnownDevicesBlocking();
        }

        public Task FetchKnownDevicesAsync()
        {
            // The monitor makes the check-and-start atomic, so two simultaneous callers cannot
            // both start a fetch.
            lock (_interactionLock)
            {
                if (_knownDevicesFetchTask == null)
                {
                    // The stored task is the continuation, so awaiting it finishes only after the
                    // field has been cleared again; the next call after that starts a new fetch.
                    _knownDevicesFetchTask = DoFetchKnownDevicesAsync()
                        .ContinueWith(a =>
                            {
                                lock (_interactionLock)
                                {
                                    // Cleared under the same monitor used for the check, so a
                                    // caller never receives a task whose continuation has already
                                    // finished clearing the field.
                                    _knownDevicesFetchTask = null;
                                }
                            },
                            CancellationToken.None,
                            TaskContinuationOptions.RunContinuationsAsynchronously,
                            TaskScheduler.Default);
                }

                // While a fetch is running, every caller gets the same task instead of starting a
                // second load.
                return _knownDevicesFetchTask;
            }
        }

        public IDevice ConnectedDeviceById(Guid deviceId)
        {
            // Matches on either identifier, so a caller may pass the DeviceId or the InternalId;
            // returns null when no connected device matches.
            return _connectedDevices.FirstOrDefault(d =>
                d.DeviceId == deviceId || d.InternalId == deviceId);
        }

        public IAppliance KnownApplianceForDevice(IDevice device)
        {
            Guard.NotNull(device, nameof(device));
            // The null check keeps appliances that have no InternalId from matching on that field;
            // matching by DeviceId still works for them.
            return _knownAppliances.FirstOrDefault(a => a.DeviceId == device.DeviceId ||
                                                        (a.InternalId != null && a.InternalId == device.InternalId));
        }

        public IDisposable ScanForDevices()
        {
            // Returns the scanner's listener handle, so scanning is requested for as long as the
            // caller holds the handle.
            return _scanner.AddScanListener();
        }

        public Task<IDisposable> LockForCommand()
        {
            // Taken around every command sent to a device; disposing the result releases the lock.
            return _scanner.LockForCommand();
        }

        public async Task<ITeachingDevice> TeachNewDeviceAsync(string qrCode, CancellationToken cancellationToken)
        {
            Guard.NotNull(qrCode, nameof(qrCode));
            // An empty code is rejected up front as well as a null one, since neither can name a
            // device.
            Guard.That<ArgumentException>(qrCode.Length > 0, "The given qrCode is empty", nameof(qrCode));

            // Captured before the locks so the KeyChainEventListener below observes the same key
            // chain that RegisterRoot is called on.
            var keyChain = _deviceExplorer.KeyChain;
            // Lock order is the scanner's command lock first, then the interaction lock; keeping
            // this order everywhere avoids two operations each holding one lock and waiting for
            // the other.
            using (await LockForCommand().ConfigureAwait(false))
            {
                using (await _interactionLock.LockAsync().ConfigureAwait(false))
                {
                    // Default customer, used when the code cannot be parsed as a registration
                    // record.
                    Info.CustomerID customer = Info.CustomerID.Torvitec_Belretix;

                    // We are using the empty bluetooth service here, since with an unkown qr code we cannot
                    // extract the defacto bluetooth service information without an extra bluetooth scan.
                    IDevice device;
                    try
                    {
                        // Resolves the device from the code alone without a new scan; a code the
                        // explorer cannot parse ends teaching with a null result instead of an
                        // exception.
                        device = _deviceExplorer.GetDeviceFromCodeScanWithoutNewBLEScan(qrCode);
                    }
                    catch (Exception)
                    {
                        _logger.LogWarning("Failed to teach a new device. The explorer was not able to parse the given qr code");
                        return null;
                    }

                    // Stays Empty when the code is not a registration record; the product-specific
                    // error messages below are chosen only when it was replaced by a parsed serial
                    // number.
                    var bleDevice = SerialNoDevice.Empty;
                    RegisterDevice regDevice;
                    try
                    {
                        // A second parse of the same code, used only to read the customer and
                        // serial number for choosing messages; any failure falls back to the
                        // default customer.
                        regDevice = new RegisterDevice(qrCode);
                        customer = regDevice.CustomerID;
                        bleDevice = new SerialNoDevice(regDevice.RegisterDeviceData.SerialNumber);
                    }
                    catch (Exception)
                    {
                        customer = Info.CustomerID.Torvitec_Belretix;
                    }

                    // No reachable device: the error text names the product when the code
                    // identified one, otherwise the generic out-of-range message is thrown.
                    if (device == null)
                    {
                        _logger.LogWarning("Failed to teach a new device. The explorer found no device for the given qr code");
                        // Each product check below throws, so the first matching check decides the
                        // message; a code matching none of them reaches the generic message.
                        if (bleDevice != SerialNoDevice.Empty)
                        {
                            if (bleDevice.BluetoothService.Product == Info.Product.WELTARIO_BLE)
                            {
                                throw new DeviceTeachingFailedException(Strings.TeachingFailedNotInRange, bleDevice);
                            }

                            // For this product-ID set the wording also depends on the customer;
                            // two listed customers and any unlisted one share the same message as
                            // the default.
                            if (DeviceClassConstants.Supramatic4ProductIDs.Contains(bleDevice
                                    .BluetoothService.ServiceState.Data.SerialNumber.ProductID))
                            {
                                switch (customer)
                                {
                                    case Info.CustomerID.Torvitec_Belretix:
                                        throw new DeviceTeachingFailedException(
                                            Strings.TeachingFailedNotInRangeSupramatic, bleDevice);
                                    case Info.CustomerID.Midazo:
                                        throw new DeviceTeachingFailedException(
                                            Strings.TeachingFailedNotInRangeGaramatic, bleDevice);
                                    case Info.CustomerID.Cymero:
                                        throw new DeviceTeachingFailedException(Strings.TeachingFailedNotInRangeProcom,
                                            bleDevice);
                                    case Info.CustomerID.Cynetec:
                                        throw new DeviceTeachingFailedException(
                                            Strings.TeachingFailedNotInRangeCynetec, bleDevice);
                                    case Info.CustomerID.Welmetra_Velrarel:
                                        throw new DeviceTeachingFailedException(
                                            Strings.TeachingFailedNotInRangeSupramatic, bleDevice);
                                    default:
                                        throw new DeviceTeachingFailedException(
                                            Strings.TeachingFailedNotInRangeSupramatic, bleDevice);
                                }
                            }

                            if (bleDevice.GetKindOfDevice() == DeviceKind.RollMatic2)
                            {
                                throw new DeviceTeachingFailedException(Strings.TeachingFailedNotInRangeRollmatic2,
                                    bleDevice);
                            }

                            if (bleDevice.GetKindOfDevice() == DeviceKind.SilentDrive2)
                            {
                                throw new DeviceTeachingFailedException(Strings.TeachingFailedNotInRangeSilentdrive2,
                                    bleDevice);
                            }
                        }

                        // Reached when the serial number was not parsed or matched none of the
                        // product checks.
                        throw new DeviceTeachingFailedException(Strings.TeachingFailedNotInRange);
                    }

                    // Already-known devices are matched by DeviceId only; the exception text is a
                    // localized string chosen by product and customer in the same order as above.
                    if (_knownAppliances.Any(k => k.DeviceId == device.DeviceId))
                    {
                        _logger.LogWarning("Failed to teach a new device. This device is already known.");
                        if (bleDevice.BluetoothService.Product == Info.Product.WELTARIO_BLE)
                        {
                            throw new DeviceAlreadyKnownException(
                                _languageBinder.GetText("teaching_already_known_weltario"));
                        }

                        if (DeviceClassConstants.Supramatic4ProductIDs.Contains(bleDevice.BluetoothService
                                .ServiceState.Data.SerialNumber.ProductID))
                        {
                            switch (customer)
                            {
                                case Info.CustomerID.Torvitec_Belretix:
                                    throw new DeviceAlreadyKnownException(
                                        _languageBinder.GetText("teaching_already_known_supramatic_torvitec"));
                                case Info.CustomerID.Midazo:
                                    throw new DeviceAlreadyKnownException(
                                        _languageBinder.GetText("teaching_already_known_supramatic_garador"));
                                case Info.CustomerID.Cymero:
                                    throw new DeviceAlreadyKnownException(
                                        _languageBinder.GetText("teaching_already_known_supramatic_tubauto"));
                                case Info.CustomerID.Cynetec:
                                    throw new DeviceAlreadyKnownException(
                                        _languageBinder.GetText("teaching_already_known_supramatic_steinau"));
                                case Info.CustomerID.Welmetra_Velrarel:
                                    throw new DeviceAlreadyKnownException(
                                        _languageBinder.GetText("teaching_already_known_supramatic_torvitec"));
                                default:
                                    throw new DeviceAlreadyKnownException(
                                        _languageBinder.GetText("teaching_already_known_supramatic_torvitec"));
                            }
                        }

                        if (bleDevice.GetKindOfDevice() == DeviceKind.RollMatic2)
                        {
                            throw new DeviceAlreadyKnownException(
                                _languageBinder.GetText("teaching_already_known_rollmatic_torvitec"));
                        }

                        if (bleDevice.GetKindOfDevice() == DeviceKind.SilentDrive2)
                        {
                            throw new DeviceAlreadyKnownException(
                                _languageBinder.GetText("teaching_already_known_silentdrive2_torvitec"));
                        }
                    }

                    // Cancellation is checked once here, after the known-device checks and before
                    // any key is deleted or registered.
                    var deviceId = device.DeviceId;
                    if (cancellationToken.IsCancellationRequested)
                    {
                        _logger.LogInformation("Cancellation of teaching new device has been requested");
                        cancellationToken.ThrowIfCancellationRequested();
                    }

                    _logger.LogInformation("Trying to teach new device with id {0}", deviceId);
                    // The listener is created before RegisterRoot so that a reply raised during
                    // registration is not missed; disposing it ends the subscription.
                    using (var listener = new KeyChainEventListener(keyChain))
                    {
                        // delete other keys. They might be left over from older teaching attempts
                        foreach (var key in _deviceExplorer.KeyChain.KeysByDeviceID(deviceId))
                        {
                            if (key is RegisterKey || key is PublicRegistrationKey)
                            {
                                continue;
                            }

                            _deviceExplorer.KeyChain.DeleteKeyById(key.Id, deviceId);
                        }

                        // RegisterRoot runs on the main thread and is awaited, so the wait for a
                        // reply starts only after the registration request has been issued.
                        await _mainThreadDispatcher
                            .ExecuteOnMainThreadAsync(() => { keyChain.RegisterRoot(device); }, true)
                            .ConfigureAwait(false);
                        _logger.LogTrace("Waiting for response for teaching device {0}", deviceId);
                        // Returns whichever key-chain event arrives first for this registration,
                        // or ends early through the cancellation token.
                        var response = await listener.WaitForResponse(cancellationToken).ConfigureAwait(false);
                        // A key-state change means the root key was created, so the device is
                        // returned as taught together with its customer.
                        if (response is KeyStateChangedEventArgs)
                        {
                            _logger.LogInformation("Successfully teached new device {0}", deviceId);
                            return new TeachedDevice(device, customer);
                        }

                        if (response is KeyChainErrorEventArgs error)
                        {
                            _logger.LogWarning("Error while teaching new device {0}: {1} {2}", deviceId, error.Error,
                                error.Message);
                        }
                        else
                        {
                            _logger.LogWarning("Failed to teach a new device for the given qr code");
                        }

                        // Failures caused by the device's reply are returned as a
                        // TeachingFailedDevice instead of thrown, so callers can tell them apart
                        // from not-in-range or already-known errors.
                        return new TeachingFailedDevice(device, customer);
                    }
                }
            }
        }


        public async Task<AuthenticationKey> TeachDeviceWithRootAccessKeyAsync(IAppliance appliance,
            RootAccessKey key, CancellationToken cancellationToken)
        {
            Guard.NotNull(appliance, nameof(appliance));
            Guard.NotNull(key, nameof(key));
            IKeyChain keyChain = _deviceExplorer.KeyChain;

            var deviceId = appliance.DeviceId;
            // The device must be in range and connected, because the derived root is registered
            // over the live connection.
            var device = ConnectedDeviceById(deviceId);
            if (device == null)
            {
                throw new InvalidDeviceConnectionException(Strings.KeyimportFailedDeviceNotFound);
            }

            // Any key-chain failure is rethrown as a KeyChainErrorException with
            // KEY_CREATION_FAILED, keeping the original as the inner exception.
            try
            {
                using (await LockForCommand().ConfigureAwait(false))
                {
                    await keyChain.RegisterDerivedRoot(device, key).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                throw new KeyChainErrorException(ex.Message, KeyChainError.KEY_CREATION_FAILED, ex);
            }

            // After registration the first user key stored for the device is returned, or null if
            // there is none.
            var result = keyChain.KeysByDeviceID(deviceId).FirstOrDefault(k => k.Type == KeyType.USER_KEY);

            return result;
        }

        public void NotifyDeviceFound(IDevice device)
        {
            Guard.NotNull(device, nameof(device));

            var deviceId = device.DeviceId;

            // Runs for every explorer report, including repeated reports of a device that is
            // already connected.
            _logger.LogTrace("Found device {0}", device.DeviceId);
            // The whole update runs under the monitor, so it cannot interleave with a known-list
            // replacement, a deletion or another discovery.
            lock (_interactionLock)
            {
                var appliance = KnownApplianceForDevice(device);
                var hasKnownAppliance = appliance != null;
                if (appliance == null)
                {
                    // Unsaved devices get a fresh placeholder on each report; it is never added to
                    // the known list here, so its timestamp is not kept between reports.
                    appliance = new UnknownAppliance(deviceId);
                }

                var now = DateTimeReference.Now;

                // Notify proximity IF the appliance was not already in proximity before
                if (appliance.LatestProximityTimestamp == null ||
                    (appliance.LatestProximityTimestamp.Value + TrackingApplianceConnectivity
                        .DeviceConnectedAssumption < now))
                {
                    _messageBus.Publish(new ApplianceEnteredProximityMessage(this, appliance, device));
                }

                // Refreshed after the check: a device reported again within the connected
                // assumption only moves the timestamp forward, while one reported after that
                // window has passed publishes the entered message again.
                appliance.LatestProximityTimestamp = now;
                // An empty InternalId in a report does not overwrite one learned earlier.
                if (device.InternalId != Guid.Empty)
                {
                    appliance.InternalId = device.InternalId;
                }

                // Product class, ID and engine type are copied from every broadcast; the engine
                // lookup uses null-conditionals, so missing service data stores null instead of
                // throwing.
                appliance.ProductClass = device.BluetoothService.ServiceState.Data.SerialNumber.ProductClass;
                appliance.ProductId = device.BluetoothService.ServiceState.Data.SerialNumber.ProductID;
                appliance.EngineType = device.BluetoothService.ServiceState.Data?.Service?.ServiceProduct
                    ?.DeviceEngine?.DeviceEngine;

                // Must run before the known-device update so that the connectivity entry exists
                // for this device.
                AddOrExchangeConnectedDevice(device, appliance);

                if (hasKnownAppliance)
                {
                    // Only saved appliances are merged back into the known list and announced;
                    // placeholders stay out of it.
                    UpdateKnownDevice(appliance);
                    RaiseKnownDeviceUpdated(appliance);
                }

                // Published for every report, unlike the entered message, which is published only
                // on a fresh arrival.
                _messageBus.Publish(new ApplianceInProximityMessage(this, appliance));
                if (hasKnownAppliance)
                {
                    // The fresh timestamp and product data are written without awaiting, as a
                    // non-significant change; failures are intercepted rather than thrown here.
                    DoPersistKnownDeviceAsync(appliance, false).InterceptFailures();
                }
            }
        }

        public void NotifyDeviceLost(IDevice device)
        {
            Guard.NotNull(device, nameof(device));
            // Stops broadcast updates before the last state snapshot, so nothing overwrites that
            // snapshot afterwards.
            device.OnBroadCastChanged -= DeviceOnOnBroadCastChanged;
            // The tracker receives the device's final gate and battery state before the Guid
            // overload removes the entry.
            if (_connectedDevicesConnectivityTracker.TryGetValue(device.DeviceId, out var connectivity))
            {
                connectivity.GateState = ResolveGateState(device);
                connectivity.BatteryStateModel = ResolveBatteryState(device);
            }

            NotifyDeviceLost(device.DeviceId);
        }

        public void NotifyDeviceLost(Guid deviceId)
        {
            // An empty Guid is rejected, since it cannot identify a connected device.
            Guard.NotEmpty(deviceId, nameof(deviceId));
            _logger.LogInformation("Lost device {0}", deviceId);
            lock (_interactionLock)
            {
                // Removes only the first entry with this DeviceId; an ID that is not connected is
                // ignored without a message.
                for (var i = 0; i < _connectedDevices.Count; i++)
                {
                    if (_connectedDevices[i].DeviceId != deviceId)
                    {
                        continue;
                    }

                    // The tracker entry is removed only when a connected device matched, so
                    // entries stay paired with _connectedDevices.
                    _connectedDevicesConnectivityTracker.Remove(deviceId);
                    // Saved appliances are looked up by DeviceId; any other device gets a
                    // placeholder, so the left-proximity message always carries an appliance.
                    var appliance = _knownAppliances.FirstOrDefault(a => a.DeviceId.Equals(deviceId));
                    if (appliance == null)
                    {
                        appliance = new UnknownAppliance(deviceId);
                    }

                    // Published before the removal, while the device is still listed as connected.
                    _messageBus.Publish(new ApplianceLeftProximityMessage(this, appliance));
                    _connectedDevices.RemoveAt(i);
                    break;
                }
            }
        }

        public IKeyCollection KeysForDevice(IAppliance appliance)
        {
            Guard.NotNull(appliance, nameof(appliance));
            var keys = _deviceExplorer.KeyChain.KeysByDeviceID(appliance.DeviceId);
            // A null key list from the key chain becomes an empty list, so the returned collection
            // is never built from null.
            if (keys == null)
            {
                keys = new List<AuthenticationKey>();
            }

            return new KeyCollection(_languageBinder, keys);
        }

        public Task PersistKnownDeviceAsync(IAppliance appliance)
        {
            // User-triggered saves count as significant, so they also publish
            // SignificantDataChangeMessage and can report channel changes.
            return DoPersistKnownDeviceAsync(appliance, true);
        }


        public async Task PersistKnownDevicesAsync(IList<IAppliance> appliances, bool shouldNotifyWatchSubsequently)
        {
            foreach (var appliance in appliances)
            {
                // Sequential, non-significant writes; each one waits for the interaction lock on
                // its own instead of holding it for the whole batch.
                await DoPersistKnownDeviceAsync(appliance, false).ConfigureAwait(false);
            }

            // A single watch message covers the whole batch, rather than one per appliance.
            if (shouldNotifyWatchSubsequently)
            {
                _messageBus.Publish(new SignificantWatchDataChangedMessage(this, appliances));
            }
        }


        public async Task DeleteKnownDeviceAsync(IAppliance appliance)
        {
            Guard.NotNull(appliance, nameof(appliance));
            // The async lock keeps this whole deletion from overlapping teaching or persisting,
            // which use the same lock.
            using (await _interactionLock.LockAsync().ConfigureAwait(false))
            {
                // The known collection is changed under the monitor, as a found device changes it.
                lock (_interactionLock)
                {
                    // An appliance not in the known list cannot be deleted; this is reported as
                    // OperationFailedException after a warning is logged.
                    int indexOfAppliance = _knownAppliances.IndexOf(appliance);
                    if (indexOfAppliance == -1)
                    {
                        _logger.LogWarning($"Tried to remove non-persistent device with id {appliance.DeviceId}");
                        throw new OperationFailedException("Can't delete the device");
                    }

                    // The in-memory removal comes first, so a persist that is waiting for the lock
                    // sees the appliance as gone and skips it.
                    _knownAppliances.RemoveAt(indexOfAppliance);
                }
                try
                {
                    // Repository errors are logged and rethrown as OperationFailedException;
                    // errors of other types pass through unchanged.
                    await _applianceRepository.RemoveAsync(appliance).ConfigureAwait(false);
                }
                catch (RepositoryException ex)
                {
                    _logger.LogWarning(ex.Message);
                    throw new OperationFailedException("Failed to delete the device");
                }

                // Each channel's storage row is derived from the appliance and channel; rows that
                // were never stored are skipped, and a failed removal stops the deletion with an
                // error naming the channel.
                foreach (var channel in appliance.Channels)
                {
                    var persistableChannel = PersistableChannel.ForInstance(appliance, channel);
                    if (_channelStorage.HasRowId(persistableChannel.RowID) &&
                        !_channelStorage.Remove(ref persistableChannel))
                    {
                        _logger.LogWarning($"Failed to remove channel with id {channel.Id} from database");
                        throw new OperationFailedException($"Failed to delete the relay {channel.Name} for the device");
                    }
                }

                // delete all keys
                var keysToDelete = _deviceExplorer.KeyChain.KeysByDeviceID(appliance.DeviceId);

                // Shared-key data is cleared for the whole key set first; DeleteKey then clears it
                // once more per key along with the key info.
                _keyStorageService.DeleteSharedKeyInformationForKeys(appliance.DeviceId, keysToDelete);

                // Goes through DeleteKey so each key leaves the key chain and the key storage and
                // publishes its own change message.
                foreach (var key in keysToDelete)
                {
                    DeleteKey(appliance, key);
                }

                // Published last, only after the repository, channel rows and keys have all been
                // removed.
                _messageBus.Publish(new ApplianceDeletedMessage(this, appliance));
                _messageBus.Publish(new SignificantDataChangeMessage(this, appliance));
            }
        }


        public async Task<AuthenticationKey> CreateNewAdminAccessKeyAsync(IAppliance appliance, KeyName keyName)
        {
            Guard.NotNull(appliance, nameof(appliance));

            var deviceId = appliance.DeviceId;
            IKeyChain keyChain = _deviceExplorer.KeyChain;
            // Admin and user keys are both derived from the device's root key, so neither can be
            // created before the device has been taught.
            var rootKey = keyChain.RootKeyByDevice(deviceId);
            if (rootKey == null)
            {
                throw new InvalidOperationException($"Unable to find a root key for device {deviceId}");
            }

            // The key is valid from now until now plus RootAccessKeyLifetime.
            var newKey = keyChain.CreateRootAccessKey(appliance.DeviceId, rootKey.RootID, DateTime.Now,
                DateTime.Now.Add(RootAccessKeyLifetime));
            // The key name is stored next to the key; if storing fails, PersistKeyName deletes the
            // new key again and rethrows.
            await PersistKeyName(newKey, appliance, keyName).ConfigureAwait(false);

            return newKey;
        }


        public async Task<AuthenticationKey> CreateNewUserKeyAsync(IAppliance appliance, KeyName keyName,
            DateTime validFrom, DateTime validTo, bool oneTimeKey)
        {
            Guard.NotNull(appliance, nameof(appliance));

            var deviceId = appliance.DeviceId;
            IKeyChain keyChain = _deviceExplorer.KeyChain;
            var rootKey = keyChain.RootKeyByDevice(deviceId);
            if (rootKey == null)
            {
                throw new InvalidOperationException($"Unable to find a root key for device {deviceId}");
            }

            AuthenticationKey newKey;
            // A one-time key and a regular user key are both created from the same root ID and
            // validity range; only the creation call differs.
            if (oneTimeKey)
            {
                newKey = await keyChain.CreateOneTimeKey(deviceId, rootKey.RootID, validFrom, validTo)
                    .ConfigureAwait(false);
            }
            else
            {
                newKey = await keyChain.CreateUserKey(deviceId, rootKey.RootID, validFrom, validTo)
                    .ConfigureAwait(false);
            }

            // If storing the name fails, the new key is removed from the key chain again.
            await PersistKeyName(newKey, appliance, keyName).ConfigureAwait(false);

            return newKey;
        }


        public async Task BlockKeyAsync(IAppliance appliance, AuthenticationKey key)
        {
            Guard.NotNull(appliance, nameof(appliance));
            Guard.NotNull(key, nameof(key));

            var keyChain = _deviceExplorer.KeyChain;
            // Blocking is sent to the device itself, so it must currently be connected.
            var device = ConnectedDeviceById(appliance.DeviceId);
            if (device == null)
            {
                throw new InvalidDeviceConnectionException(
                    $"Can't block key. The device with id {appliance.DeviceId} is currently not connected");
            }

            // Completed by the key-chain events below, since BlockKey only starts the operation.
            var tcs = new Torvitec.Core.Threading.Tasks.TaskCompletionSource();
            EventHandler<KeyStateChangedEventArgs> onKeyBlocked = null;
            EventHandler<KeyChainErrorEventArgs> onKeyBlockedFailure = null;
            // Each handler detaches both handlers first, so whichever event arrives first settles
            // the task and later events are ignored.
            onKeyBlocked = (sender, args) =>
            {
                keyChain.OnKeyBlocked -= onKeyBlocked;
                keyChain.OnErrorOccured -= onKeyBlockedFailure;
                // The result is set through DeviceOperation.ExecuteDelayed, and the change message
                // is published in the same callback right after the task completes.
                DeviceOperation.ExecuteDelayed(() =>
                {
                    tcs.TrySetResult();
                    _messageBus.Publish(new SignificantDataChangeMessage(this, key));
                }).InterceptFailures();
            };
            onKeyBlockedFailure = (sender, args) =>
            {
                // Errors other than KEY_BLOCKING_FAILED come from unrelated key-chain operations
                // and leave the wait running.
                if (args.Error != KeyChainError.KEY_BLOCKING_FAILED)
                {
                    return;
                }

                keyChain.OnKeyBlocked -= onKeyBlocked;
                keyChain.OnErrorOccured -= onKeyBlockedFailure;
                DeviceOperation.ExecuteDelayed(() =>
                    tcs.TrySetException(new KeyChainErrorException(
                        args.Message,
                        args.Error))).InterceptFailures();
            };
            // Subscribed before BlockKey is called, so an event raised during the call is not
            // missed.
            keyChain.OnKeyBlocked += onKeyBlocked;
            keyChain.OnErrorOccured += onKeyBlockedFailure;

            // The command lock stays held until the device's reply settles the task, so no other
            // command reaches the device in between.
            using (await LockForCommand().ConfigureAwait(false))
            {
                keyChain.BlockKey(device, key);
                await tcs.Task.ConfigureAwait(false);
            }
        }

        public void DeleteKey(IAppliance appliance, AuthenticationKey key)
        {
            Guard.NotNull(appliance, nameof(appliance));
            Guard.NotNull(key, nameof(key));

            // Removed from the key chain first, then its stored name and shared data, then
            // announced.
            _deviceExplorer.KeyChain.DeleteKeyById(key.Id, appliance.DeviceId);
            _keyStorageService.DeleteKeyInfo(appliance, key);
            _keyStorageService.DeleteSharedKeyInformationForKey(appliance.DeviceId, key);
            _messageBus.Publish(new SignificantDataChangeMessage(this, key));
        }


        public void DeleteKeysForDevice(IAppliance appliance)
        {
            Guard.NotNull(appliance, nameof(appliance));
            // Each key goes through DeleteKey, so storage is cleared and a message is published
            // per key.
            foreach (var key in _deviceExplorer.KeyChain.KeysByDeviceID(appliance.DeviceId))
            {
                DeleteKey(appliance, key);
            }
        }

        private void DoFetchKnownDevicesBlocking()
        {
            try
            {
                // Holds the monitor for the whole load, so discoveries and deletions wait until
                // the list has been replaced.
                lock (_interactionLock)
                {
                    var appliances = _applianceRepository.Fetch();
                    var channelRecords = _channelStorage.Get();
                    MapChannelsToAppliances(appliances, channelRecords);
                    // Replaces the known list with collection events suppressed.
                    SetKnownDevices(appliances, true);
                }
            }
            catch (Exception ex)
            {
                // The failure is logged with its details and then rethrown unchanged to the
                // caller.
                _logger.LogError($"Failed to fetch all known devices: {ex}");
                throw;
            }
        }

        /// <summary>
        /// Same load as the blocking version, but with the repository and channel storage awaited;
        /// the list is still replaced with events suppressed.
        /// </summary>
        public async Task FetchKnownDevicesBlockingAsync()
        {
            try
            {
                using (await new AsyncLock().LockAsync().ConfigureAwait(false))
                {
                    var appliances = await _applianceRepository.FetchAsync().ConfigureAwait(false);
                    var channelRecords = await _channelStorage.GetAsync().ConfigureAwait(false);
                    MapChannelsToAppliances(appliances, channelRecords);
                    SetKnownDevices(appliances, true);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError($"Failed to fetch all known devices: {ex}");
                throw;
            }
        }

        /// <summary>
        /// Unlike the blocking loads, this one lets the known list raise its change events, so
        /// bound views see the replacement.
        /// </summary>
        private async Task DoFetchKnownDevicesAsync()
        {
            try
            {
                var appliances = await _applianceRepository.FetchAsync().ConfigureAwait(false);
                var channelRecords = await _channelStorage.GetAsync().ConfigureAwait(false);
                MapChannelsToAppliances(appliances, channelRecords);
                SetKnownDevices(appliances, false);
            }
            catch (Exception ex)
            {
                _logger.LogError($"Failed to fetch all known devices: {ex}");
                throw;
            }
        }

        private void MapChannelsToAppliances(IEnumerable<IAppliance> appliances,
            IEnumerable<PersistableChannel> channelRecords)
        {
            // The channel records are converted once, and those instances are then handed out to
            // the matching appliances.
            var channels = channelRecords.Select(record => record.ToInstance()).ToList();
            foreach (var appliance in appliances)
            {
                // The channel factory is built per appliance with that appliance's product type,
                // so default names follow each product.
                var customParameters = new Dictionary<string, object> { { "product", appliance.UserConfiguration.GetAccordingProductType() } };
                var channelFactory = _iocProvider.IoCConstruct<ChannelFactory>(customParameters);

                foreach (var channel in channels)
                {
                    // Channels are attached by DeviceId; a channel whose device has no saved
                    // appliance is not attached anywhere.
                    if (channel.DeviceId.Equals(appliance.DeviceId))
                    {

                        // Both branches assign the same default name, so the stored name is kept
                        // only for HetsbtApplianceUserConfiguration; every other configuration
                        // gets the factory default.
                        if (appliance.UserConfiguration is SilentDrive2ApplianceUserConfiguration)
                        {
                            channel.Name = (ChannelName)channelFactory.DefaultNameForChannel(channel.Action);
                        }
                        else if (!(appliance.UserConfiguration is HetsbtApplianceUserConfiguration))
                        {
                            channel.Name = (ChannelName)channelFactory.DefaultNameForChannel(channel.Action);
                        }
                        
                        appliance.Channels.Add(channel);
                    }
                }
            }
        }

        private async Task DoPersistKnownDeviceAsync(IAppliance appliance, bool isSignificantChange)
        {
            Guard.NotNull(appliance, nameof(appliance));
            // Read before taking the lock, so it is the list entry as it was before this write; it
            // is compared with the result below.
            var currentKnownAppliance =
                _knownAppliances.FirstOrDefault(arg => arg.DeviceId == appliance.DeviceId);
            var channelsChanged = false;

            using (await _interactionLock.LockAsync().ConfigureAwait(false))
            {
                // A found device's update may have waited here while its appliance was deleted:
                // it is not written back then.
                lock (_interactionLock)
                {
                    if (!isSignificantChange && !_knownAppliances.Contains(appliance))
                    {
                        return;
                    }
                }

                // Significant writes go ahead even when the appliance is not in the list, and
                // UpdateKnownDevice below then adds it.
                await _applianceRepository.PersistAsync(appliance).ConfigureAwait(false);
                var changedChannels = new List<PersistableChannel>();
                foreach (var channel in appliance.Channels.Where(c => c.Changed))
                {
                    // The flag is reset as each channel is collected, so the next persist writes
                    // only channels changed after this one.
                    channel.Changed = false;
                    changedChannels.Add(PersistableChannel.ForInstance(appliance, channel));
                }

                channelsChanged = changedChannels.Any();
                if (channelsChanged)
                {
                    // Only changed channels are written, in a single batch.
                    await _channelStorage.SetAsync(changedChannels.ToArray()).ConfigureAwait(false);
                }
            }

            // List update, event and messages come after the lock is released, so their handlers
            // can call back into this service without waiting on the lock.
            UpdateKnownDevice(appliance);
            RaiseKnownDeviceUpdated(new ApplianceUpdatedEventArgs(appliance, channelsChanged));
            _messageBus.Publish(new AppliancePersistedMessage(this, appliance));
            // Channel changes count toward watch updates only for significant writes; a background
            // refresh from a discovery never reports them.
            DoNotifyChangedAppliance(currentKnownAppliance, appliance, channelsChanged && isSignificantChange)
                .InterceptFailures();
            if (isSignificantChange)
            {
                _messageBus.Publish(new SignificantDataChangeMessage(this, appliance));
            }
        }


        private Task DoNotifyChangedAppliance(IAppliance oldAppliance, IAppliance newAppliance, bool channelsChanged)
        {
            // When the caller passes the same instance that is already in the known list, old and
            // new are one object, so only the channel flag can make this true.
            bool knownApplianceChanged = channelsChanged ||
                         newAppliance?.UserConfiguration != oldAppliance?.UserConfiguration ||
                          newAppliance?.InternalId != oldAppliance?.InternalId;
            // A rename publishes the rename message plus a watch update; otherwise a watch update
            // is sent only for the other changes detected above.
            if (newAppliance?.Name != oldAppliance?.Name)
            {
                _messageBus.Publish(new ApplianceRenamedMessage(this, newAppliance));
                _messageBus.Publish(new SignificantWatchDataChangedMessage(this, newAppliance));
            }
            else if (knownApplianceChanged)
            {
                _messageBus.Publish(new SignificantWatchDataChangedMessage(this, newAppliance));
            }

            return Task.CompletedTask;
        }

        private void AddOrExchangeConnectedDevice(IDevice device, IAppliance appliance)
        {
            var deviceId = device.DeviceId;

            // A device already listed keeps its position and its tracker entry; only the device
            // object is exchanged.
            for (var i = 0; i < _connectedDevices.Count; i++)
            {
                if (_connectedDevices[i].DeviceId == deviceId)
                {
                  
                    // Only saved appliances get broadcast subscriptions; placeholders never update
                    // connectivity.
                    if (!(appliance is UnknownAppliance))
                    {
                        // Detached from the previous object before it is replaced, so the old
                        // instance stops updating this entry.
                        _connectedDevices[i].OnBroadCastChanged -= DeviceOnOnBroadCastChanged;
                    }

                    _connectedDevices[i] = device;

                    if (!(appliance is UnknownAppliance))
                    {
                        _connectedDevices[i].OnBroadCastChanged += DeviceOnOnBroadCastChanged;
                    }

                    return;
                }
            }

            // A first sighting of a saved appliance also subscribes to broadcasts before the
            // device is listed.
            if (!(appliance is UnknownAppliance))
            {
                device.OnBroadCastChanged += DeviceOnOnBroadCastChanged;
            }

            _connectedDevices.Add(device);
            // Created only on a first sighting and seeded with the current gate and battery state,
            // so connectivity is valid before the first broadcast change arrives.
            _connectedDevicesConnectivityTracker[deviceId] = _connectivityFactory.CreateConnectivityForAppliance(appliance);
            if (_connectedDevicesConnectivityTracker.TryGetValue(deviceId,out var connectivity))
            {
                _connectedDevicesConnectivityTracker[deviceId].GateState = ResolveGateState(device);
                _connectedDevicesConnectivityTracker[deviceId].BatteryStateModel = ResolveBatteryState(device);
            }
        }

        private void DeviceOnOnBroadCastChanged(object sender, EventArgs e)
        {
            // Looks up the tracker by DeviceId first and falls back to InternalId; if neither has
            // an entry, the broadcast is ignored.
            var device = sender as IDevice;
            IApplianceConnectivity connectivity = null;
            var key = Guid.Empty;
            if (_connectedDevicesConnectivityTracker.TryGetValue(device.DeviceId, out connectivity))
            {
                key = device.DeviceId;
            }
            else
            {
                _connectedDevicesConnectivityTracker.TryGetValue(device.InternalId, out connectivity);
                key = device.InternalId;
            }

            if (connectivity != null)
            {
                var gateState = ResolveGateState(device);
                var batteryState = ResolveBatteryState(device);
                // Assigned only when the value differs, so an unchanged broadcast causes no update
                // on the connectivity object.
                if (connectivity.BatteryStateModel != batteryState)
                {
                    try
                    {
                        _connectedDevicesConnectivityTracker[key].BatteryStateModel = batteryState;
                    }
                    catch (Exception ex)
                    {
                        // A failed battery assignment ends the handler, so the gate state is not
                        // updated for this broadcast.
                        return;
                    }
                }

                // A failed gate assignment is ignored; nothing follows it in the handler.
                if (connectivity.GateState != gateState)
                {
                    try
                    {
                        _connectedDevicesConnectivityTracker[key].GateState = gateState;
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
        }

        private void RegisterKeyChainEventDispatcher()
        {
            // Only key creation and blocking are forwarded; these subscriptions stay in place
            // alongside the per-call handlers in BlockKeyAsync.
            _deviceExplorer.KeyChain.OnKeyBlocked += OnKeyChainKeyBlocked;
            _deviceExplorer.KeyChain.OnKeyCreated += OnKeyChainKeyCreated;
        }


        private void OnKeyChainKeyBlocked(object sender, KeyStateChangedEventArgs e)
        {
            // One message is published per key in the event, so a batch of keys gives a batch of
            // messages.
            foreach (var key in e.Keys)
            {
                _messageBus.Publish(new KeyBlockedMessage(this, key));
            }
        }


        private void OnKeyChainKeyCreated(object sender, KeyStateChangedEventArgs e)
        {
            foreach (var key in e.Keys)
            {
                _messageBus.Publish(new KeyCreatedMessage(this, key));
            }
        }

        private void OnExplorerFoundDevice(object sender, DeviceEventArgs args)
        {
            // Explorer events take the same path as direct NotifyDeviceFound calls.
            NotifyDeviceFound(args.Device);
        }

        private void SetKnownDevices(IEnumerable<IAppliance> devices, bool suppressEvents = false)
        {
            Guard.NotNull(devices, nameof(devices));
            lock (_interactionLock)
            {
                // With suppression off the using statement gets null, which C# allows; nothing is
                // disposed and events are raised normally.
                using (suppressEvents ? _knownAppliances.SuppressEvents() : null)
                {
                    try
                    {
                        // Replacement errors are logged and not rethrown, so callers see success
                        // even if the list was not updated.
                        _knownAppliances.ReplaceWith(devices);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "Failed to set known devices");
                    }
                }
            }
        }

        private void UpdateKnownDevice(IAppliance appliance)
        {
            lock (_interactionLock)
            {
                // Found by equality; an equal but different instance replaces the stored one, a
                // missing appliance is appended, and the same instance is left unchanged.
                int indexOfAppliance = _knownAppliances.IndexOf(appliance);
                if (indexOfAppliance == -1)
                {
                    _knownAppliances.Add(appliance);
                }
                else if (!ReferenceEquals(_knownAppliances[indexOfAppliance], appliance))
                {
                    _knownAppliances[indexOfAppliance] = appliance;
                }
            }
        }

        private async Task<IKeyInfo> PersistKeyName(AuthenticationKey key, IAppliance appliance, KeyName keyName)
        {
            Guard.NotNull(key, nameof(key));
            Guard.NotNull(appliance, nameof(appliance));

            // The stored ID combines key ID and device ID, since the key ID alone is not used as
            // the storage key.
            var id = key.Id.Combine(appliance.DeviceId);
            var keyInfo = new KeyInfo(id, key.Id, appliance.DeviceId, keyName);
            try
            {
                await _keyStorageService.PersistKeyInfoAsync(keyInfo).ConfigureAwait(false);
                // Published only after the name was stored.
                _messageBus.Publish(new SignificantDataChangeMessage(this, keyInfo));
            }
            catch
            {
                // On failure the key is deleted again through DeleteKey and the original exception
                // is rethrown, so no unnamed key remains.
                DeleteKey(appliance, key);
                throw;
            }

            return keyInfo;
        }

        private void RaiseKnownDeviceUpdated(IAppliance appliance)
        {
            Guard.NotNull(appliance, nameof(appliance));
            RaiseKnownDeviceUpdated(new ApplianceUpdatedEventArgs(appliance));
        }


        private void RaiseKnownDeviceUpdated(ApplianceUpdatedEventArgs args)
        {
            Guard.NotNull(args, nameof(args));
            // Raised on the thread that made the change; handlers run synchronously.
            KnownDeviceUpdated?.Invoke(this, args);
        }

        private BatteryStateModel ResolveBatteryState(IDevice device)
        {
            // Battery state is reported only for one product value and only while its service data
            // shows emergency mode; every other case, including a null or empty device, gives
            // None.
            if (device == null || device == SAL.BlueConnect.API.Devices.Device.Empty ||
                device.BluetoothService.Product != Info.Product.SILENTDRIVE_2 ||
                device.BluetoothService.ServiceState.Data.Service == null ||
                !device.BluetoothService.ServiceState.Data.Service.ServiceProduct.EmergencyMode)
            {
                return BatteryStateModel.None;
            }

            var isCharging = device.BluetoothService.ServiceState.Data.Service.ServiceProduct.BatteryState.IsCharging;
            var level = device.BluetoothService.ServiceState.Data.Service.ServiceProduct.BatteryState.ChargeLevel;

            return new BatteryStateModel(isCharging, level);
        }

        private GateState ResolveGateState(IDevice device)
        {
            // Gate state is None for a null or empty device, for the excluded product, and when no
            // service data has been received.
            if (device == null || device == SAL.BlueConnect.API.Devices.Device.Empty ||
                device.BluetoothService.Product == Info.Product.WELTARIO_BLE ||
                device.BluetoothService.ServiceState.Data.Service == null)
            {
                return GateState.None;
            }

            var positionState = OpeningState.None;
            // Several device positions collapse into Intermediate; a value not listed leaves the
            // state at None.
            switch (device.BluetoothService.ServiceState.Data.Service.ServiceProduct.PositionState)
            {
                case PositionState.OPEN:
                    positionState = OpeningState.Open;
                    break;
                case PositionState.CLOSED:
                    positionState = OpeningState.Close;
                    break;
                case PositionState.INTERMEDIATE_POSITION:
                    positionState = OpeningState.Intermediate;
                    break;
                case PositionState.VENTILATION_POSITION:
                    positionState = OpeningState.Intermediate;
                    break;
                case PositionState.RWA_POSITION:
                    positionState = OpeningState.Intermediate;
                    break;
                case PositionState.PARTIALLY_OPEN:
                    positionState = OpeningState.PartialOpen;
                    break;
                case PositionState.UNDEFINED_POSITION:
                    positionState = OpeningState.None;
                    break;
                case PositionState.OPENING:
                    positionState = OpeningState.Opening;
                    break;
                case PositionState.CLOSING:
                    positionState = OpeningState.Closing;
                    break;
            }

            // The opening progress is converted to an int, so the gate state carries a
            // whole-number progress value.
            var openingProgress =
                Convert.ToInt32(device.BluetoothService.ServiceState.Data.Service.ServiceProduct.OpeningProgressState);
            var lightOn = device.BluetoothService.ServiceState.Data.Service.ServiceProduct.LightOn;
            return new GateState(positionState, openingProgress, lightOn);
        }
    }
}
