/*
 * Tracks Bluetooth devices that a remote device controller discovers and sends commands to them.
 * Each discovery report becomes a Device, and it is kept and announced only if its product class
 * is valid. When discovery finishes, the current list is compared with the previous snapshot to
 * raise lost events. Commands get keys from the KeyChain and go through an IO router that matches
 * the device's service type. Per-sequence handlers pass completion or failure back to each command
 * and clear ShouldBeLocked. The storage chosen from the settings is shared by the cache and every
 * router this class builds.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Collections.Specialized;
using SAL.BlueConnect.API.Devices.BluetoothDevice;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.API.Devices.Register;
using SAL.BlueConnect.IO.Router;
using System.ComponentModel;
using PAL.BluetoothStream;
using PAL.RemoteDevices;
using PAL.RemoteDevices.events;
using PAL.StorageInterface.Interfaces;
using UTIL.Logging;
using SAL.BlueConnect.API.Keys;
using SAL.BlueConnect.Cache;
using SAL.BlueConnect.Helper;
using PAL.TransferStream;
using SAL.BlueConnect.IO.Signed;
using UTIL.Bluetooth;
using UTIL.StateReportHandling;

namespace SAL.BlueConnect.API.Devices
{
    /// <summary>
    /// Discover the device beacons to connect to devices.
    /// </summary>
    public class DeviceExplorer : IDeviceExplorer
    {
        /// <summary>
        /// A single router is reused across sends and rebuilt only when the target service type
        /// needs the other router kind.
        /// </summary>
        private IORouter _ioRouter;

        private RemoteDeviceController _remoteDeviceController;

        private IOCache _dataCache;

        /// <summary>
        /// Devices reported since the last StartScanning, which clears this list.
        /// </summary>
        private List<IDevice> _devices;

        /// <summary>
        /// Snapshot of _devices taken when the last discovery finished; it is used to detect lost
        /// devices and to refill _devices in StopScanning.
        /// </summary>
        private List<IDevice> _oldDevices;

        private bool _isScanning;

        public IKeyChain KeyChain { get; private set; }

        public DeviceExplorerSettings Settings { get; private set; }

        /// <summary>
        /// Set true when a sequence is sent and set false again by that sequence's completion or
        /// failure handlers.
        /// </summary>
        public bool ShouldBeLocked { get; private set; }

        private Storage _storage;

        /// <summary>
        /// Events start with empty handlers, so they can be raised without a null check.
        /// </summary>
        public event EventHandler<DeviceEventArgs> OnDeviceFound = (a, b) => { };

        public event EventHandler<DeviceEventArgs> OnDeviceLost = (a, b) => { };

        public event EventHandler OnDiscoverStarted = (a, b) => { };

        public event EventHandler OnDiscoverFinished = (a, b) => { };

        private NotifyCollectionChangedEventHandler collectionChanged = (a, b) => { };

        /// <summary>
        /// Initializes a new instance of the <see cref="Devices.DeviceExplorer"/> class.
        /// </summary>
        /// <param name="settings">DeviceExplorer instance of DeviceExplorerSettings.</param>
        /// <param name="smartphoneUniqueId">The unique ID of the BLE Manger.</param>
        public DeviceExplorer(DeviceExplorerSettings settings, uint smartphoneUniqueId)
        {
            // Settings must be assigned first because InitExplorerBySettings reads
            // Settings.StorageSettings, and _storage must exist before the IOCache is built from
            // it.
            Settings = settings;
            InitExplorerBySettings();
            _dataCache = new IOCache(_storage, this, smartphoneUniqueId);
            _dataCache.NotificationsEnabled = true;

            _dataCache.OnPropertyChanged += _dataCache_OnPropertyChanged;
            // The BLE controller is built over the shared BleExplorer instance, using the
            // BlueConnect RX and TX constants.
            _remoteDeviceController = new BleRemoteDeviceController(BleExplorer.Instance, BlueConnectConstants.BC_RX, BlueConnectConstants.BC_TX);

            _remoteDeviceController.OnDeviceFound += _remoteDeviceController_OnDeviceFound;
            _remoteDeviceController.OnDiscoverFinished += _remoteDeviceController_OnDiscoverFinished;

            // The KeyChain shares the same cache as the rest of the explorer, so stored keys and
            // device data come from one place.
            KeyChain = new KeyChain(_dataCache, this, new TransferManager());
            _devices = new List<IDevice>();
            _oldDevices = new List<IDevice>();
            _isScanning = false;
        }

        /// <summary>
        /// Same setup as the public constructor, but it uses the supplied controller instead of
        /// building the BLE one.
        /// </summary>
        internal DeviceExplorer(DeviceExplorerSettings settings, uint smartphoneUniqueId, RemoteDeviceController remoteDeviceController)
        {
            Settings = settings;
            InitExplorerBySettings();
            _dataCache = new IOCache(_storage, this, smartphoneUniqueId);
            _dataCache.NotificationsEnabled = true;

            _dataCache.OnPropertyChanged += _dataCache_OnPropertyChanged;
            _remoteDeviceController = remoteDeviceController;

            _remoteDeviceController.OnDeviceFound += _remoteDeviceController_OnDeviceFound;
            _remoteDeviceController.OnDiscoverFinished += _remoteDeviceController_OnDiscoverFinished;
            _devices = new List<IDevice>();
            _oldDevices = new List<IDevice>();
            _isScanning = false;
        }

        /// <summary>
        /// Maps the settings' storage type to a Storage: BINARY to binary, SQLITE to SQLite with
        /// the connection string, and CACHED or any other value to the development storage.
        /// </summary>
        private void InitExplorerBySettings()
        {
            _storage = Storage.Create(StorageType.DEVELOPMENT);
            switch (Settings.StorageSettings.StorageType)
            {
                case DeviceExplorerStorageType.BINARY_STORAGE:
                    _storage = Storage.Create(StorageType.BINARY);
                    break;
                case DeviceExplorerStorageType.CACHED_STORAGE:
                    _storage = Storage.Create(StorageType.DEVELOPMENT);
                    break;
                case DeviceExplorerStorageType.SQLITE_STORAGE:
                    _storage = Storage.Create(StorageType.SQLITE, Settings.StorageSettings.DbConnectionString);
                    break;
                default:
                    _storage = Storage.Create(StorageType.DEVELOPMENT);
                    break;

            }
        }

        /// <summary>
        /// Reports are deduplicated by the controller's device id, which is compared against each
        /// kept device's InternalId.
        /// </summary>
        void _remoteDeviceController_OnDeviceFound(object sender, RemoteDeviceEventArgs e)
        {
            Guid receivedId = e.Device.Id;
            if (_devices.All((IDevice X) => X.InternalId != e.Device.Id))
            {
                Device device = new Device(receivedId, this, e.Device, _dataCache);
                // Devices whose serial number has a product class outside ValidProductClasses are
                // dropped without raising OnDeviceFound.
                if (device != null && DeviceClassConstants.ValidProductClasses.Contains(device.BluetoothService.ServiceState.Data.SerialNumber.ProductClass))
                {
                    _devices.Add(device);
                    Log.Debug(string.Format("SAL Device found: {0}", device.DeviceId));
                    OnDeviceFound(this, new DeviceEventArgs(device));
                }
            }
        }

        private void _dataCache_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "LogList")
            {
                var info = _dataCache.LogList.EventInfos.Last();
                var evt = _dataCache.LogList.Events.Last();
            }
        }

        /// <summary>
        /// Get the device by id.
        /// </summary>
        /// <returns>The device.</returns>
        /// <param name="Id">Identifier.</param>
        public IDevice DeviceById(Guid Id)
        {
            Device dummyInstance = Device.Empty;
            if (Id == Guid.Empty)
            {
                return dummyInstance;
            }
            foreach (IDevice device in _devices)
            {
                if (device.DeviceId == Id)
                {
                    return device;
                }
            }
            foreach (IDevice device in _devices)
            {
                if (device.InternalId == Id)
                {
                    Log.Debug(string.Format("SAL: InternalID {0} used instead of DeviceID", device.InternalId));
                    return device;
                }
            }
            return dummyInstance;
        }

        /// <summary>
        /// Start scanning for BEACONS. 
        /// </summary>
        public void StartScanning()
        {
            _isScanning = true;
            // Clearing the list makes every device that is still in range be reported and
            // announced again during this scan.
            _devices.Clear();
            OnDiscoverStarted(this, EventArgs.Empty);
            _remoteDeviceController.StartDiscovery();
        }

        /// <summary>
        /// Stop scanning for BEACONS. 
        /// </summary>
        public void StopScanning()
        {
            // The devices from the last finished discovery are put back, so callers still see them
            // after scanning is stopped early.
            if (_oldDevices != null && _oldDevices.Count > 0)
            {
                lock (_devices)
                {
                    _devices.AddRange(_oldDevices);
                }
            }
            _remoteDeviceController.StopDiscovery();
            _isScanning = false;
        }

        internal void SendActionSequence(IOActionSequence sequence, IDevice device)
        {
            // Sending is flagged as busy until one of the handlers attached in
            // _createActionSequence clears the flag.
            ShouldBeLocked = true;
            // A router of the wrong kind for this device's service is disposed, so the next step
            // builds a matching one: IORouterBlueControl for BlueControlService, IORouter for
            // TelnoTraService.
            if (_ioRouter != null && _ioRouter is IORouterBlueControl == false && device.BluetoothService is BlueControlService || _ioRouter is IORouterBlueControl && device.BluetoothService is TelnoTraService)
            {
                _ioRouter?.Dispose();
                _ioRouter = null;
            }
            if (_ioRouter == null && device.BluetoothService is TelnoTraService)
            {
                _ioRouter = new IORouter(_storage, _dataCache);
            }
            else if (_ioRouter == null && device.BluetoothService is BlueControlService)
            {
                _ioRouter = new IORouterBlueControl(_storage, _dataCache);
            }
            // If the router refuses the sequence, only the first command is told of the failure,
            // with an INTERNAL_ERROR report.
            if (!_ioRouter.Send(sequence))
            {
                ErrorReport errorReport = new ErrorReport(300,
                                                           SignedNotificationType.INTERNAL_ERROR.ToString());
                sequence.IOCommands.FirstOrDefault()?.Command.dispatchCommandFailed(errorReport);
            }
        }

        /// <summary>
        /// SendCommand to device. Must be connected before.
        /// </summary>
        /// <param name="device">Device.</param>
        /// <param name="commands">DeviceCommand params</param>
        internal void SendCommand(IDevice device, params DeviceCommand[] commands)
        {
            // Only TelnoTraService commands get a key filled in; a key already set on the command
            // is kept.
            if (device.BluetoothService is TelnoTraService)
            {
                foreach (DeviceCommand command in commands)
                {
                    if (command.Key == null)
                    {
                        // The most permitted key stored for the device's DeviceId is used.
                        command.Key = KeyChain.MostPermittedKeyOfDevice(device.DeviceId);
                    }
                }
            }

            IOActionSequence sequence = _createActionSequence(device, commands);
            SendActionSequence(sequence, device);
        }

        /// <summary>
        /// Builds the sequence for the device's remote device and attaches three self-contained
        /// handlers. The handlers are completion, command failure and sequence failure, and they
        /// route events back to the caller's DeviceCommand objects.
        /// </summary>
        private IOActionSequence _createActionSequence(IDevice device, params DeviceCommand[] commands)
        {
            DeviceAction[] actions = commands.Select((DeviceCommand command) => command.Action).ToArray();
            IOActionSequence sequence = new IOActionSequence(GetRemoteDeviceForDevice(device), commands);
            // Queued in the order given, so each completion event is matched to the next command.
            // With two commands, event 1 completes command 1, event 2 completes command 2, and
            // event 3 finds the queue empty and unhooks the handler.
            Queue<DeviceCommand> commandQueue = new Queue<DeviceCommand>(commands);
            EventHandler<DeviceCommand> commandCompleteHandler = null;

            commandCompleteHandler = delegate(object sender, DeviceCommand command)
            {
                if (commandQueue.Count > 0)
                {
                    DeviceCommand item = commandQueue.Dequeue();
                    // On a mismatch the dequeued command is logged and dropped without being
                    // completed, and later events pair with the commands after it.
                    if (item.Action != command.Action)
                    {
                        Log.Error("Completing DeviceCommand with Action '" + command.Action.ToString() +
                            "' failed! (Inconsistent Action)");
                        return;
                    }
                    item.dispatchComandComplete();
                }
                else
                {
                    // The handler removes itself and clears ShouldBeLocked only on an event that
                    // arrives after the queue is empty.
                    sequence.OnCommandComplete -= commandCompleteHandler;
                    ShouldBeLocked = false;
                }
            };
            sequence.OnCommandComplete += commandCompleteHandler;

            EventHandler<DeviceCommandErrorEventArgs> errorHandler = null;
            errorHandler = delegate(object sender, DeviceCommandErrorEventArgs error)
            {
                Log.Debug("ErrorHandler Action Seq:" + sender.ToString());
                // The failure goes to the command carried in the event args, and only this handler
                // is removed.
                error.Command.dispatchCommandFailed(error.Error);
                sequence.OnCommandFailed -= errorHandler;
                ShouldBeLocked = false;
            };
            sequence.OnCommandFailed += errorHandler;

            EventHandler<IORouterResult> onSequenceFailedHandler = null;
            onSequenceFailedHandler = delegate(object sender, IORouterResult e)
            {
                // A whole-sequence failure is reported with code 303 and the router result text to
                // the first command. When there are no commands, it is raised as an error event on
                // the device's service.
                DeviceCommand firstCommand = commands.FirstOrDefault();
                ErrorReport errorReport = new ErrorReport(303, e.ToString());
                if (firstCommand == null)
                {
                    Log.Debug("ErrorHandler SequenceFailed:" + sender.ToString());
                    device.BluetoothService.RaiseErrorEvent(commands.FirstOrDefault(), errorReport);
                    return;
                }
                firstCommand.dispatchCommandFailed(errorReport);
            };
            sequence.OnSequenceFailed += onSequenceFailedHandler;

            return sequence;
        }

        private void _ioRouter_OnRouterFinished(IORouter sender, IORouterResult result)
        {
            _ioRouter.OnRouterFinished -= _ioRouter_OnRouterFinished;
        }

        /// <summary>
        /// Devices present in the previous snapshot but missing now, compared by DeviceId, are
        /// announced as lost. For example, with old {A,B} and current {B,C}, A is lost and the new
        /// snapshot is {B,C}.
        /// </summary>
        void _remoteDeviceController_OnDiscoverFinished(object sender, EventArgs e)
        {
            List<IDevice> removedDevices = new List<IDevice>();
            foreach (IDevice device in _oldDevices)
            {
                if (_devices.All((IDevice arg) => arg.DeviceId != device.DeviceId))
                {
                    removedDevices.Add(device);
                }
            }
            foreach (IDevice device in removedDevices)
            {
                OnDeviceLost(this, new DeviceEventArgs(device));
            }
            // The copy decouples the snapshot from _devices, which the next StartScanning clears.
            _oldDevices = new List<IDevice>(_devices);
            OnDiscoverFinished(this, EventArgs.Empty);
            _isScanning = false;
        }

        internal RemoteDevice GetRemoteDeviceForDevice(IDevice device)
        {
            // A real Device is cast to reach its RemoteDevice; null or Device.Empty maps to
            // RemoteDevice.Empty.
            if (device != null && device != Device.Empty)
            {
                return (device as Device).RemoteDevice;
            }
            return RemoteDevice.Empty;
        }

        /// <summary>
        /// Returns the first device in the current list whose serial number matches, or
        /// Device.Empty.
        /// </summary>
        private IDevice GetDeviceBySerialNumber(ulong serialNumber)
        {
            foreach (IDevice device in _devices)
            {
                if (device.BluetoothService.ServiceState.Data.SerialNumber.SerialNo == serialNumber)
                {
                    return device;
                }
            }
            return Device.Empty;
        }

        public IDevice GetDeviceFromQrCodeAfterNewScan(string qrCode)
        {
            StopScanning();
            return null;
        }

        public IDevice GetDeviceFromCodeScanWithoutNewBLEScan(string qrCode)
        {
            // The QR code is parsed into registration data, and its serial number is matched only
            // against devices in the current list.
            RegisterDevice dev = new RegisterDevice(qrCode);
            IDevice knownDevice = GetDeviceBySerialNumber(dev.RegisterDeviceData.SerialNumber.SerialNo);
            if (knownDevice == Device.Empty)
            {
                return null;
            }
            // Links the parsed registration to the device that was found.
            dev.Device = knownDevice;
            // A registration key is stored only for TelnoTraService devices.
            if (knownDevice.BluetoothService is TelnoTraService)
            {
                KeyChain.AddPublicRegistrationKey(knownDevice.DeviceId, dev.RegistrationKey);
            }
            return knownDevice;
        }

        ///<summary>
        ///<para>By calling this method you receive the ID of the device from a qrCode scan. </para>
        ///</summary>

        public Guid CreateDeviceIdFromQrCode(string qrCode)
        {
            // A null or empty code gives Guid.Empty without parsing.
            if (string.IsNullOrEmpty(qrCode))
            {
                return Guid.Empty;
            }
            RegisterDevice dev = new RegisterDevice(qrCode);
            return dev.RegisterDeviceId;
        }

        public List<DeviceAction> GrantedChannelsForDeviceId(SerialNumber serialNumber)
        {
            // An empty serial number gives null rather than an empty list.
            if (serialNumber.Equals(SerialNumber.Empty))
                return null;

            // The channels come from a device built from the serial number alone, not from a
            // discovered device.
            var device = new SerialNoDevice(serialNumber);
            return device.BluetoothService.GrantedChannels;
        }
    }
}
