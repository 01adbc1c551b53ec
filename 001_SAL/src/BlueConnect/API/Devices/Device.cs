/*
 * Wraps one remote Bluetooth device: it picks a service type from the device's advertisement data,
 * derives a stable Guid from the serial number in that data, and passes remote-device and cache
 * events on through its own events. Connecting and disconnecting are built as command sequences
 * and handed to DeviceExplorer together with this device. The four-argument constructor subscribes
 * to RemoteDevice and Cache events, and Dispose removes them again. Every broadcast change throws
 * the current service away, builds a new one and recomputes the ID, so BluetoothService and
 * DeviceId can change over the object's life.
 */
using System;
using System.ComponentModel;
using System.Text;
using SAL.BlueConnect.API.Devices.BluetoothDevice;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.API.Devices.Info.DeviceData.DeviceService;
using SAL.BlueConnect.Cache;
using SAL.BlueConnect.IO.Router;
using PAL.RemoteDevices;
using UTIL.StateReportHandling;

namespace SAL.BlueConnect.API.Devices
{
    /// <summary>
    /// Acts as an observer of its own BluetoothService: it registers on each service it creates and
    /// unregisters before that service is replaced.
    /// </summary>
    public class Device : IDevice, IDisposable, IBluetoothServiceObserver
    {
        /// <summary>
        /// Set only by the four-argument constructor, so it is null on Empty and on service-only
        /// devices.
        /// </summary>
        protected internal DeviceExplorer DeviceExplorer { get; private set; }

        protected internal RemoteDevice RemoteDevice { get; private set; }

        internal IOCache Cache { get; private set; }

        /// <summary>
        /// Parses the advertisement again on each call, so the result always reflects the current
        /// BroadcastData. For example, an advertisement with a BlueControl service but serial
        /// product class 1 still yields a TelnoTraService.
        /// </summary>
        internal static IBluetoothService CreateService(IOCache cache, RemoteDevice remoteDevice)
        {
            var state = new ServiceState(remoteDevice.BroadcastData, DataType.BLE_ADVERTISEMENT);
            IBluetoothService result = null;

            // Product class 1 selects the TelnoTra service even when the advertisement carries no
            // TelnoTra service, and any unrecognised advertisement falls back to TelnoTra too.
            if (state.Data.Service is TelnoTraAdvertisementService || (state.Data.SerialNumber.ProductClass == 1))
            {
                result = new TelnoTraService(cache, remoteDevice);
            }
            else if (state.Data.Service is BlueControlAvertisementService)
            {
                result = new BlueControlService(cache, remoteDevice);
            }
            else
            {
                result = new TelnoTraService(cache, remoteDevice);
            }

            return result;
        }

        /// <summary>
        /// Each event starts with an empty delegate, so the direct Invoke calls below never hit a
        /// null handler list.
        /// </summary>
        public event EventHandler<ChallengeChangedEventArgs> ChallengeChangedEvent = delegate { };
        public event Action<DeviceConnectedParameter> OnDeviceConnected = delegate { };
        public event EventHandler OnDeviceDisconnected = delegate { };
        public event EventHandler<ErrorEventArgs> OnDeviceConnectionFailed = delegate { };
        public event EventHandler OnBroadCastChanged = delegate { };
        public event EventHandler OnBluetoothServiceChanged = delegate { };
        public event EventHandler<int> OnSignalStrengthChanged = delegate { };
        public event EventHandler OnDeviceIdChanged = delegate { };

        #region Constructor / Destructor

        /// <summary>
        /// Used only for Empty; every property keeps its default value and InternalId is
        /// Guid.Empty.
        /// </summary>
        internal Device()
        {

        }

        /// <summary>
        /// A device known only by its service, never found nor connected (see SerialNoDevice).
        /// </summary>
        internal Device(IBluetoothService bluetoothService)
        {
            BluetoothService = bluetoothService;
        }

        /// <summary>
        /// InternalId must be assigned before CreateDeviceId, which falls back to it, and the
        /// service must exist first because the ID is read from its state.
        /// </summary>
        internal Device(Guid deviceId, DeviceExplorer deviceExplorer, RemoteDevice remoteDevice, IOCache dataCache)
        {
            InternalId = deviceId;
            this.DeviceExplorer = deviceExplorer;
            this.RemoteDevice = remoteDevice;
            this.Cache = dataCache;

            this.BluetoothService = CreateService(this.Cache, this.RemoteDevice);
            this.BluetoothService.AddObserver(this);
            DeviceId = CreateDeviceId();

            this.RemoteDevice.OnBroadcastChanged += RemoteDevice_OnBroadcast;
            this.RemoteDevice.OnSignalStrengthChanged += RemoteDevice_OnSignalStrengthChanged;
            this.RemoteDevice.OnConnectFailed += RemoteDevice_OnConnectFailed;
            this.RemoteDevice.OnDisconnected += RemoteDevice_OnDisconnected;
            this.Cache.OnPropertyChanged += Cache_OnPropertyChanged;
        }
        
        #endregion

        #region Properties

        public Guid DeviceId { get; private set; }

        public Guid InternalId { get; private set; }

        public bool IsConnected { get; private set; }

        public int SignalStrength { get; private set; }

        public IBluetoothService BluetoothService { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// The two commands carry no payload and are queued in order: enable notifications first,
        /// then set the connection UUID. Success is tied to the second command's completion only.
        /// </summary>
        public void Connect(Action<IDevice, DeviceConnectedParameter> connectionSucceeded = null, Action<ErrorReport> errorOccured = null)
        {
            var enableNotificationCommand = new DeviceCommand(DeviceAction.ENABLE_NOTIFICATIONS, null);
            var setConnectionIdCommand = new DeviceCommand(DeviceAction.BLUECONTROL_SET_UUID, null);
            var actionSequence = new IOActionSequence(this.RemoteDevice, enableNotificationCommand, setConnectionIdCommand);
            actionSequence.OnSequenceFailed += (sender, e) =>
            {
                // Any sequence failure is reported as error 201, with the failure arguments turned
                // into text.
                errorOccured?.Invoke(new ErrorReport(201, e.ToString()));
            };

            // Engine, mode and version fields are read from Cache at this point, so they are
            // expected to have been filled while the sequence ran. The version bytes are decoded
            // as ASCII, and the caller's callback runs before OnDeviceConnected.
            setConnectionIdCommand.OnComplete += (sender, e) =>
            {
                var engine = new EngineType(Cache.EngineClass, Cache.EngineType);
                IsConnected = true;
                BluetoothService.Engine = engine;
                BluetoothService.DeviceMode = (ServiceMode)Cache.Mode;


                var connectedParameter = new DeviceConnectedParameter(this.BluetoothService.Engine, (ServiceMode)Cache.Mode, Encoding.ASCII.GetString(Cache.SwVersionControlUnit), Encoding.ASCII.GetString(Cache.SwVersionDisplay));
                
                connectionSucceeded?.Invoke(this, connectedParameter);
                OnDeviceConnected.Invoke(connectedParameter);
            };

            this.DeviceExplorer.SendActionSequence(actionSequence, this);
        }

        public void Disconnect(Action<ErrorReport> errorOccurred = null)
        {
            this.InternalDisconnect(false, errorOccurred);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The old BlueConnect type is captured before the service is disposed, because the
        /// comparison at the end needs it. OnBroadCastChanged fires on every broadcast.
        /// OnDeviceIdChanged fires only when the recomputed ID differs, and
        /// OnBluetoothServiceChanged only when the type differs, for example when a BlueControl
        /// advertisement is replaced by a TelnoTra one.
        /// </summary>
        private void RemoteDevice_OnBroadcast(object sender, BroadcastEventArgs e)
        {
            var oldBlueConnectType = this.BluetoothService?.ServiceState?.Data?.BlueConnectType;
            BluetoothService.RemoveObserver(this);
            BluetoothService.Dispose();
            BluetoothService = null;
            BluetoothService = CreateService(this.Cache, RemoteDevice);
            BluetoothService.AddObserver(this);

            var oldId = this.DeviceId;
            DeviceId = CreateDeviceId();
            if (oldId != DeviceId)
            {
                OnDeviceIdChanged?.Invoke(this, System.EventArgs.Empty);
            }

            OnBroadCastChanged?.Invoke(this, EventArgs.Empty);

            if (oldBlueConnectType != BluetoothService.ServiceState.Data.BlueConnectType)
            {
                OnBluetoothServiceChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void RemoteDevice_OnSignalStrengthChanged(object sender, int e)
        {
            this.OnSignalStrengthChanged.Invoke(this, e);
        }
        /// <summary>
        /// Clears IsConnected straight away. For non-TelnoTra services, InternalDisconnect then
        /// sends the disable command and raises OnDeviceDisconnected.
        /// </summary>
        private void RemoteDevice_OnDisconnected(object sender, EventArgs e)
        {
            IsConnected = false;
            this.InternalDisconnect(false);
        }

        /// <summary>
        /// Connection failures always surface as error 203 with a fixed message.
        /// </summary>
        private void RemoteDevice_OnConnectFailed(object sender, EventArgs e)
        {
            OnDeviceConnectionFailed.Invoke(this, new ErrorEventArgs(new ErrorReport(203, "Connection not possible")));
        }
        
        /// <summary>
        /// Assumes RemoteDevice and Cache are set, which is true only for devices made with the
        /// four-argument constructor.
        /// </summary>
        public void Dispose()
        {
            this.RemoteDevice.OnBroadcastChanged -= RemoteDevice_OnBroadcast;
            this.RemoteDevice.OnSignalStrengthChanged -= RemoteDevice_OnSignalStrengthChanged;
            this.RemoteDevice.OnConnectFailed -= RemoteDevice_OnConnectFailed;
            this.RemoteDevice.OnDisconnected -= RemoteDevice_OnDisconnected;
            this.Cache.OnPropertyChanged -= Cache_OnPropertyChanged;
        }

        /// <summary>
        /// Only the "Challenge" property is passed on; all other cache property changes are ignored
        /// here.
        /// </summary>
        private void Cache_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Challenge")
            {
                ChallengeChangedEvent?.Invoke(this, new ChallengeChangedEventArgs(Cache.Challenge));
            }
        }

        #endregion


       
        /// <summary>
        /// The commands go out through DeviceExplorer with this device as the target, without the
        /// sequence wrapping that Connect uses.
        /// </summary>
        public void SendCommand(params DeviceCommand[] commands)
        {
            this.DeviceExplorer.SendCommand(this, commands);
        }

        #region DeviceId
        /// <summary>
        /// Falls back to InternalId whenever there is no service data or the derived ID is
        /// Guid.Empty. Product class 1 with product ID 1 takes the ID from the text serial
        /// DeviceSerialNo, while every other combination uses the numeric SerialNo together with
        /// class and ID.
        /// </summary>
        protected Guid CreateDeviceId()
        {
            if (this.BluetoothService == null 
                || this.BluetoothService.ServiceState == null
                || this.BluetoothService.ServiceState.Data == null)
            {
                return this.InternalId;
            }

            Guid result = Guid.Empty;

            if (this.BluetoothService.ServiceState.Data != null 
                && this.BluetoothService.ServiceState.Data.SerialNumber.ProductClass == 1 
                && this.BluetoothService.ServiceState.Data.SerialNumber.ProductID == 1)
            {
                result = CreateDeviceIDFromSerial(this.BluetoothService.ServiceState.Data.SerialNumber.DeviceSerialNo);
            }
            else
            {
                result = CreateDeviceIDFromSerialNo(this.BluetoothService.ServiceState.Data.SerialNumber.SerialNo,
                    this.BluetoothService.ServiceState.Data.SerialNumber.ProductClass,
                    this.BluetoothService.ServiceState.Data.SerialNumber.ProductID);
            }
            
            if (result == Guid.Empty)
            {
                result = this.InternalId;
            }

            return result;
        }

        /// <summary>
        /// A serial of 0 yields Guid.Empty, which CreateDeviceId then replaces with InternalId. The
        /// serial's eight bytes fill bytes 0 to 7, and class and product ID go into bytes 8 and 9.
        /// For example, serial 5, class 2 and ID 3 on a little-endian machine give
        /// 00000005-0000-0000-0203-000000000000.
        /// </summary>
        public static Guid CreateDeviceIDFromSerialNo(ulong serialNo, byte productClass, byte productID)
        {
            if(serialNo == 0)
            {
                return Guid.Empty;
            }

            Guid result = Guid.Empty;
            byte[] serialByte = BitConverter.GetBytes(serialNo);
            byte[] guidByte = new byte[16];
            guidByte[8] = productClass;
            guidByte[9] = productID;
            Buffer.BlockCopy(serialByte, 0, guidByte, 0, serialByte.Length);
            result = new Guid(guidByte);

            return result;
        }

        /// <summary>
        /// Text that is not a plain unsigned 64-bit number, or is too large for one, yields
        /// Guid.Empty. Bytes 8 to 15 stay zero, so "1234" gives the same Guid as
        /// CreateDeviceIDFromSerialNo(1234, 0, 0).
        /// </summary>
        public static Guid CreateDeviceIDFromSerial(string deviceSerialNo)
        {
            if (string.IsNullOrEmpty(deviceSerialNo))
            {
                return Guid.Empty;
            }

            Guid result = Guid.Empty;

            ulong serialNo = 0;

            if (UInt64.TryParse(deviceSerialNo, out serialNo))
            {
                byte[] serialByte = BitConverter.GetBytes(serialNo);
                byte[] guidByte = new byte[16];
                Buffer.BlockCopy(serialByte, 0, guidByte, 0, serialByte.Length);
                result = new Guid(guidByte);
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Returns without raising any event when there is no service data.
        /// </summary>
        private void InternalDisconnect(bool internalDisconnect, Action<ErrorReport> errorOccurred = null)
        {
            if (this.BluetoothService == null
                || this.BluetoothService.ServiceState == null
                || this.BluetoothService.ServiceState.Data == null
                || this.BluetoothService.ServiceState.Data.Service == null)
            {
                return;
            }

            // TelnoTra units send no disable command and raise no disconnected event.
            if (this.BluetoothService.ServiceState.Data.Service.Type == BlueConnectType.TelnoTra)
            {
                return;
            }

            var disableNotificationCommand = new DeviceCommand(DeviceAction.BLUECONTROL_DISABLE_NOTIFICATIONS, null);
            var actionSequence = new IOActionSequence(this.RemoteDevice, disableNotificationCommand);
            // Failure and success end the same way: the device is marked disconnected, its mode is
            // reset to NONE and OnDeviceDisconnected fires. Callers therefore get a disconnected
            // event even when the disable command fails.
            actionSequence.OnSequenceFailed += (sender, e) =>
            {
                IsConnected = false;
                this.BluetoothService.DeviceMode = ServiceMode.NONE;
                OnDeviceDisconnected?.Invoke(this, EventArgs.Empty);
            };

            actionSequence.OnSequenceComplete += (sender, e) =>
            {
                IsConnected = false;
                this.BluetoothService.DeviceMode = ServiceMode.NONE;
                OnDeviceDisconnected?.Invoke(this, EventArgs.Empty);
            };
            
            this.DeviceExplorer.SendActionSequence(actionSequence, this);
        }

        /// <summary>
        /// Reads the challenge held in Cache, so it needs the four-argument constructor;
        /// ChallengeChangedEvent reports later changes to this value.
        /// </summary>
        public byte[] GetChallenge()
        {
            return this.Cache.Challenge;
        }
        
        /// <summary>
        /// Shared placeholder from the parameterless constructor; its service, cache and remote
        /// device are null and both IDs are Guid.Empty.
        /// </summary>
        public static Device Empty = new Device();
    }
}
