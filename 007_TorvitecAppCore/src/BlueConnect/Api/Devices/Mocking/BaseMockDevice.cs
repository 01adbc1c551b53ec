/*
 * Simulates a door control unit for tests and demos by implementing the Bluetooth service
 * interface from fixed or stored data, with no radio traffic. Most request methods pass the
 * Behaviour flag and two lambdas to Delayed.ExecuteConditional. The first lambda hands data to the
 * caller's callback, and the second reports an error through Dispatch. Menu values are kept per
 * device id in a static dictionary, so every instance for that id shares one Properties object.
 * SetPropertiesForDevice reports menu changes to MenuChangedInformer, where subclasses attach
 * reactions through AnswerFunctionMenu. The protected simulation methods rewrite advertisement
 * bytes in ServiceState and then raise OnBroadCastChanged.
 */
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Configuration;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Menuconcept;
using SAL.BlueConnect.API;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Devices.BluetoothDevice;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.API.Devices.BlueControlEvent;
using SAL.BlueConnect.API.Devices.Info;
using SAL.BlueConnect.API.Devices.Info.DeviceData;
using SAL.BlueConnect.API.Devices.Info.DeviceData.DeviceService;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.ServiceError;
using SAL.BlueConnect.API.Keys;
using SAL.BlueConnect.IO.Router;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UTIL.Bluetooth;
using UTIL.Extensions;
using UTIL.StateReportHandling;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking
{
    /// <summary>
    /// Base class for all mock devices
    /// </summary>
    public abstract class BaseMockDevice : IMockDevice
    {
        /// <summary>
        /// This value is copied into each instance's ExecuteSequenceEventDelay by the property
        /// initializer when the instance is built. Changing it later only affects instances created
        /// afterwards.
        /// </summary>
        public static TimeSpan DefaultExecuteSequenceEventDelay { get; set; } = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Charge level moved by SimulateBatteryStatus in steps of 10 between 0 and 100. It starts
        /// at 0 for every new instance.
        /// </summary>
        private int batteryPercentage;

        /// <summary>
        /// Starts true, so the first SimulateBatteryStatus call charges the battery from 0 to 10.
        /// </summary>
        private bool isCharging = true;

        /// <summary>
        /// Builds a 20-byte advertisement with every byte set to 0xFF. GrantedActions is a fixed
        /// list followed by the subclass's GrantedChannels. GrantedChannels is abstract and read
        /// here, so a subclass override runs before the subclass's own constructor body and must
        /// not rely on fields that body sets.
        /// </summary>
        protected BaseMockDevice(Guid deviceId)
        {
            DeviceId = deviceId;
            var advertisement = new byte[20];
            for (int i = 0; i < advertisement.Length; i++)
            {
                advertisement[i] = 0xFF;
            }

            ServiceState = new ServiceState(advertisement, DataType.BLE_ADVERTISEMENT);
            GrantedActions = new List<DeviceAction>
            {
            DeviceAction.GET_LOG,
            DeviceAction.SET_CLOCK,
            DeviceAction.GET_CLOCK,
            DeviceAction.GET_BLOCKLIST,
            DeviceAction.SET_REGISTER_KEY,
            DeviceAction.BLOCK_USER,
            DeviceAction.SOFTWARE_VERSION,
            DeviceAction.BLUECONTROL_SIGNAL,
            DeviceAction.BLUECONTROL_READ_MENU_HISTORY,
            DeviceAction.BLUECONTROL_SIGNAL,
            DeviceAction.SET_PROPERTIES,
            DeviceAction.GET_PROPERTIES,
            DeviceAction.CHANNEL_1,
            DeviceAction.READ_SERVICE_DATA,
            DeviceAction.READ_SERVICE_ERRORS,
            }.Concat(GrantedChannels).ToList();

            // GetOrAdd keeps the first result stored for an id. The first instance for an id
            // therefore decides the menu values, through whichever GenerateMockProperties override
            // it has. Later instances for that id reuse the same object, including any changes
            // made since. Under concurrent construction the factory may run more than once, but
            // only one result is kept.
            Properties = PropertiesOfDevices.GetOrAdd(deviceId, _ => GenerateMockProperties());
        }

        /// <summary>
        /// Uses the caller's advertisement bytes as given. The simulation methods index up to byte
        /// 11, so an array shorter than 12 bytes makes them throw. The granted actions and shared
        /// properties are set up the same way as in the other constructor.
        /// </summary>
        protected BaseMockDevice(Guid deviceId, byte[] advertisement)
        {
            DeviceId = deviceId;
            ServiceState = new ServiceState(advertisement, DataType.BLE_ADVERTISEMENT);
            GrantedActions = new List<DeviceAction>
            {
            DeviceAction.GET_LOG,
            DeviceAction.SET_CLOCK,
            DeviceAction.GET_CLOCK,
            DeviceAction.GET_BLOCKLIST,
            DeviceAction.SET_REGISTER_KEY,
            DeviceAction.BLOCK_USER,
            DeviceAction.SOFTWARE_VERSION,
            DeviceAction.BLUECONTROL_SIGNAL,
            DeviceAction.BLUECONTROL_READ_MENU_HISTORY,
            DeviceAction.BLUECONTROL_SIGNAL,
            DeviceAction.SET_PROPERTIES,
            DeviceAction.GET_PROPERTIES,
            DeviceAction.CHANNEL_1,
            DeviceAction.READ_SERVICE_DATA,
            DeviceAction.READ_SERVICE_ERRORS,
            }.Concat(GrantedChannels).ToList();

            Properties = PropertiesOfDevices.GetOrAdd(deviceId, _ => GenerateMockProperties());
        }

        public Guid DeviceId { get; }

        public Guid InternalId { get; set; }

        public bool IsConnected { get; set; } = false;

        /// <summary>
        /// Raises the signal strength changed event
        /// </summary>
        public void RaiseSignalStrengthChanged() => OnSignalStrengthChanged?.Invoke(this, SignalStrength);

        /// <summary>
        /// Simulates the Door State and then Raises the Broadcast Changed event.
        /// </summary>
        protected void SimulateDoorStateAndRaiseBroadCastChanged()
        {
            // Set Up
            var data = ServiceState.Data.Data;
            // Byte 9 holds the position doubled, so halving it gives 0 to 127. With the default
            // 0xFF bytes, 255 / 2 gives 127.
            var position = data[9] / 2;

            // Set Position
            var positionState = PositionState.INTERMEDIATE_POSITION;
            // Positions below 100 advance by 10. A position of 100 or more leaves tempPosition at
            // 0, which wraps the door to closed. Tracing from the default bytes: 127 gives 0
            // (closed), then 10 (intermediate), then 20 and 30 (ventilation), then 40 to 90
            // (intermediate), then 100 (open), then back to 0.
            byte tempPosition = 0;
            if (position < 100)
            {
                tempPosition = (byte)(position + 10);
            }

            // The state is chosen from the new position, not the old one. An input of 95 becomes
            // 105, which is 100 or more, so it maps to open.
            positionState = tempPosition switch
            {
                0 => PositionState.CLOSED,
                >= 100 => PositionState.OPEN,
                >= 20 and <= 30 => PositionState.VENTILATION_POSITION,
                _ => PositionState.INTERMEDIATE_POSITION,
            };

            // The position state is written here only for a moment. Just its low four bits survive
            // the merge below.
            data[8] = (byte)positionState;

            // Builds the new byte 8. BitArray positions 0 to 3 come from the position state, and
            // positions 4 to 7 come from the low four bits of the first byte of the engine type.
            // BitArray index 0 is the least significant bit of its source byte.
            var bytesFrom8 = new BitArray(new byte[] { data[8] });
            var bytesFrom48 = new BitArray(new byte[] { BitConverter.GetBytes((ushort)Engine.DeviceEngine)[0] });
            var finalBytes = new BitArray(8);
            finalBytes.Set(0, bytesFrom8.Get(0));
            finalBytes.Set(1, bytesFrom8.Get(1));
            finalBytes.Set(2, bytesFrom8.Get(2));
            finalBytes.Set(3, bytesFrom8.Get(3));
            finalBytes.Set(4, bytesFrom48.Get(0));
            finalBytes.Set(5, bytesFrom48.Get(1));
            finalBytes.Set(6, bytesFrom48.Get(2));
            finalBytes.Set(7, bytesFrom48.Get(3));
            data[8] = finalBytes.ConvertToByte();


            // The position is stored doubled again, so the next call's halving gets tempPosition
            // back. The largest value is 100, which doubles to 200 and still fits in a byte.
            data[9] = (byte)(tempPosition * 2);

            // Simulate ServiceState Change
            data[10] = 0x01;

            // Add Light State
            data = AddLightState(data, positionState);

            // A new ServiceState is built from the changed bytes before the event fires, so
            // handlers that read ServiceState during OnBroadCastChanged see the new door state.
            ServiceState = new ServiceState(data, DataType.BLE_ADVERTISEMENT);
            OnBroadCastChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the Device disconnected event
        /// </summary>
        public void RaiseDeviceDisconnected() => OnDeviceDisconnected?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Simulates the Battery of the device and then Raises the Broadcast Changed event.
        /// </summary>
        protected void SimulateBatteryStatus()
        {
            // Simulate Charging or Discharging
            var data = ServiceState.Data.Data;

            // The level rises 10 per call to 100, then falls 10 per call to 0, and repeats. The
            // direction flips in the same call that reaches a limit. The byte written at 100
            // therefore already has the charging bit clear, and the byte written at 0 has it set.
            if (isCharging)
            {
                // Charging
                int batteryCharge = 10;
                batteryPercentage += batteryCharge;
                if (batteryPercentage >= 100)
                {
                    batteryPercentage = 100;
                    isCharging = false;  // Switch to discharging
                }
            }
            else
            {
                // Discharging
                int batteryDischarge = 10;
                batteryPercentage -= batteryDischarge;
                if (batteryPercentage <= 0)
                {
                    batteryPercentage = 0;
                    isCharging = true;  // Switch to charging
                }
            }

            // Update byte 11 based on the current battery percentage and charging state
            BitArray newBits = new BitArray(new byte[] { data[11] });

            // Set the bits for the battery percentage (first 7 bits)
            // The last bit is for the charging state (1 for charging, 0 for discharging)
            for (int i = 0; i < 7; i++)
            {
                // BitArray positions 0 to 6 take the level, which fits because 100 is below 128.
                // For example, 70 is binary 1000110, so positions 1, 2 and 6 are set.
                newBits.Set(i, (batteryPercentage & (1 << i)) != 0);
            }

            // Set the 8th bit (last bit) to indicate charging state
            newBits.Set(7, isCharging);

            // Convert BitArray back to byte and update the byte array
            data[11] = newBits.ConvertToByte();

            // Update the ServiceState with the new byte array
            ServiceState = new ServiceState(data, DataType.BLE_ADVERTISEMENT);

            // As with the door, ServiceState is replaced before listeners run. The event raised is
            // OnBroadCastChanged, and OnBatteryStatusChanged is not raised here.
            OnBroadCastChanged?.Invoke(this, EventArgs.Empty);
        }

        public int SignalStrength { get; set; }

        /// <summary>
        /// When this is null, BluetoothService returns the device itself.
        /// </summary>
        private IBluetoothService _bluetoothService;

        /// <summary>
        /// This object is shared with every other instance created for the same DeviceId, through
        /// PropertiesOfDevices. Entries written here are visible to all of them.
        /// </summary>
        public DeviceProperties Properties { get; }

        /// <summary>
        /// The explorer makes a new instance each time a simulated device is looked up by its id,
        /// so the menu values live with the device id, as they live in the operator, not in one
        /// instance.
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, DeviceProperties> PropertiesOfDevices = new ConcurrentDictionary<Guid, DeviceProperties>();

        /// <summary>
        /// Used only by ExecuteSequenceEvent, which builds its own DelayedExecution from this
        /// value. Setting Delayed does not shorten sequence events.
        /// </summary>
        public System.TimeSpan ExecuteSequenceEventDelay { get; set; } = DefaultExecuteSequenceEventDelay;

        /// <summary>
        /// Each instance gets its own storage, unlike Properties. Maintenance records or menu
        /// changes added through one instance are not seen by another instance with the same id.
        /// The error, daily ride and menu change timestamps are set relative to the moment of
        /// construction.
        /// </summary>
        public ControlInfoStorage ControlInfo { get; } = new ControlInfoStorage()
            .SetServiceData(ServiceType.INCOMPLETE_DOOR_CYCLES, 12).SetServiceData(ServiceType.INCOMPLETE_DOOR_CYCLES_SINCE_MAINTENANCE, 2)
            .SetServiceData(ServiceType.COMPLETE_DOOR_CYCLES, 1200).SetServiceData(ServiceType.COMPLETE_DOOR_CYCLES_SINCE_MAINTENANCE, 100)
            .SetServiceData(ServiceType.INITIAL_START_UP_TIMESTAMP, 1600000000).SetServiceData(ServiceType.OPERATING_HOURS, 300)
            .SetServiceData(ServiceType.OPERATING_HOURS_SINCE_MAINTENANCE, 40).SetServiceData(ServiceType.POWER_ON_COUNTER, 40)
            .SetServiceData(ServiceType.ENGINE_RUNTIME, 45000).SetServiceData(ServiceType.ENGINE_RUNTIME_MAINTENANCE, 7200)
            .SetServiceData(ServiceType.RE_LEARNING_TRIP_FORCE_DOOR_CYCLES, 3).SetServiceData(ServiceType.RE_LEARNING_TRIP_POSITION_DOOR_CYCLES, 2)
            .SetServiceData(ServiceType.COUNTER_DRIVE_INSTRUCTIONS, 1500).SetServiceData(ServiceType.COUNTER_REVERSE_DRIVES, 7)
            .AddError(1, 1, ServiceErrorCategory.RUN_CONTROL, DateTime.Now.AddDays(-1), 0x03)
            .AddDailyRide(DriveDirection.OPEN, DateTime.Now.AddHours(-2))
            .AddMenuChange(4, 0, 1, DateTime.Now.AddDays(-3));

        /// <summary>
        /// Returned for the CONTROL_UNIT and DEFAULT requests, put into ConnectedParameter, and
        /// used by GetPropertiesFromMenuConcept to look up the menu concept.
        /// </summary>
        public virtual string SoftwareVersionControlUnit { get; set; } = "EE001780-07.aa";

        public virtual string SoftwareVersionDisplay { get; set; } = "EE001682-03.aa";

        /// <summary>
        /// Returned by GetSAPManufacturerNumber. GetSoftwareVersion also returns it for any version
        /// kind other than DISPLAY, CONTROL_UNIT and DEFAULT.
        /// </summary>
        public string SapManufacturingNumber { get; set; } = "Demo-Steuerung";

        /// <summary>
        /// The declaration-of-performance number last written, read back as the control does.
        /// </summary>
        public string DopNumber { get; set; } = string.Empty;

        /// <summary>
        /// Answers a control's function menu (a functional list): value 1 resets the maintenance
        /// interval, which records a maintenance, and value 4 restores the factory settings, which
        /// gives the menus their first values back.
        /// </summary>
        protected void AnswerFunctionMenu(byte menuNumber)
        {
            // When the given menu receives value 1, the current complete door-cycle count is read
            // at that moment and stored as a maintenance record with the current time. With the
            // initial data, that record uses 1200.
            MenuChangedInformer.Subscribe(SequenceEventSubscription.ForNumber(menuNumber).AndValue(1).Do((_, _) =>
                ControlInfo.AddMaintenanceData(ControlInfo.GetServiceData(ServiceType.COMPLETE_DOOR_CYCLES).Value, DateTime.Now)));
            MenuChangedInformer.Subscribe(SequenceEventSubscription.ForNumber(menuNumber).AndValue(4).Do((_, _) =>
            {
                // The values are written into the shared Properties object in place, so every
                // instance of this id sees the reset. Menus missing from the generated set, such
                // as 12 and 13, keep whatever was written to them.
                foreach (var (index, values) in GenerateMockProperties())
                    Properties[index] = values;
            }));
        }

        /// <summary>
        /// Each instance has its own informer, so subscriptions made through AnswerFunctionMenu
        /// only react to changes made through that instance.
        /// </summary>
        protected MenuChangedInformer MenuChangedInformer { get; } = new MenuChangedInformer();

        /// <summary>
        /// Tests may use <see cref="DelayedExecution.Zero"/> as the delay of this
        /// test device to prevent any delay of the callbacks.
        /// </summary>
        public DelayedExecution Delayed { get; set; } = new DelayedExecution();

        /// <summary>
        /// Builds a new object on each call, with each menu mapped to a one-element set. Menus 1 to
        /// 61 are filled except 12 and 13. It runs in the constructor for the first instance of an
        /// id, and again when a function menu restores factory settings.
        /// </summary>
        protected virtual DeviceProperties GenerateMockProperties()
        {
            SortedSet<short> V(short value) => new SortedSet<short>() { value };
            var properties = new DeviceProperties
            {
                [1] = V(1010),
                [2] = V(2019),
                [3] = V(101),
                [4] = V(0),
                [5] = V(1),
                [6] = V(2),
                [7] = V(20),
                [8] = V(150),
                [9] = V(0),
                [10] = V(1),
                [11] = V(0),
                [14] = V(0),
                [15] = V(0),
                [16] = V(0),
                [17] = V(0),
                [18] = V(0),
                [19] = V(0),
                [20] = V(0),
                [21] = V(0),
                [22] = V(0),
                [23] = V(1),
                [24] = V(1),
                [25] = V(10),
                [26] = V(13),
                [27] = V(0),
                [28] = V(0),
                [29] = V(11),
                [30] = V(6),
                [31] = V(6),
                [32] = V(6),
                [33] = V(0),
                [34] = V(0),
                [35] = V(0),
                [36] = V(0),
                [37] = V(0),
                [38] = V(0),
                [39] = V(0),
                [40] = V(0),
                [41] = V(0),
                [42] = V(1),
                [43] = V(1),
                [44] = V(2),
                [45] = V(1),
                [46] = V(1),
                [47] = V(0),
                [48] = V(0),
                [49] = V(0),
                [50] = V(0),
                [51] = V(1200),
                [52] = V(1800),
                [53] = V(0),
                [54] = V(0),
                [55] = V(900),
                [56] = V(1100),
                [57] = V(0),
                [58] = V(0),
                [59] = V(0),
                [60] = V(0),
                [61] = V(0)
            };

            return properties;
        }

        /// <summary>
        /// Builds default menu values from the serial number in ServiceState and from
        /// SoftwareVersionControlUnit. ServiceState and its data must be present, or the property
        /// reads throw.
        /// </summary>
        protected virtual DeviceProperties GetPropertiesFromMenuConcept()
        {
            var productId = ServiceState.Data.SerialNumber.ProductID;
            var productClass = ServiceState.Data.SerialNumber.ProductClass;
            var softwareVersion = SoftwareVersionControlUnit;
            var deviceSettings = new DeviceSettingsManager();
            var deviceSetting = deviceSettings.GetMenuConceptForSoftwareVersion(softwareVersion, productClass, productId);
            return deviceSetting.AsDevicePropertiesWithDefaultValues();

        }

        /// <summary>
        /// Adds the LightState of false to our advertisement.
        /// To implement a specifc device test, inherit from BaseMockDevice.
        /// Then override this Method and add the lightState bool to your advertisement and return the advertisement.
        /// </summary>
        /// <param name="advertisement"></param>
        /// <param name="positionState"></param>
        /// <returns></returns>
        protected virtual byte[] AddLightState(byte[] advertisement, PositionState positionState) => advertisement;

        /// <summary>
        /// Setting null brings back the fallback to this device.
        /// </summary>
        public IBluetoothService BluetoothService
        {
            get => _bluetoothService ?? this;
            set => _bluetoothService = value;
        }

        /// <summary>
        /// The product class defaults to 0x03 when the caller gives none. The three group and
        /// priority bytes go into the storage object, and the factory builds the error data from
        /// it.
        /// </summary>
        public static IServiceErrorData NewServiceError(byte mainGroup, byte subGroup, ServiceErrorCategory errorCategory, DateTime timeStamp, byte priority, byte productClass = 0x03)
        {
            return ServiceErrorDataFactory.CreateServiceErrorData(new ServiceErrorStorage
            {
                MainGroupError = mainGroup,
                SubGroupError = subGroup,
                Priority = priority
            },
                errorCategory,
                timeStamp,
                productClass);
        }

        public event Action<DeviceConnectedParameter> OnDeviceConnected;

        public event EventHandler OnDeviceDisconnected;

        public event EventHandler<ErrorEventArgs> OnDeviceConnectionFailed;

        /// <summary>
        /// Raised by SimulateDoorStateAndRaiseBroadCastChanged and SimulateBatteryStatus, after
        /// ServiceState has been replaced.
        /// </summary>
        public event EventHandler OnBroadCastChanged;

        public event EventHandler OnBatteryStatusChanged;

        public event EventHandler OnBluetoothServiceChanged;

        /// <summary>
        /// Raised by RaiseSignalStrengthChanged with the current SignalStrength. Setting
        /// SignalStrength alone raises nothing.
        /// </summary>
        public event EventHandler<int> OnSignalStrengthChanged;

        public event EventHandler OnDeviceIdChanged;

        public event Action<IBluetoothService, DeviceCommand, ErrorReport> OnErrorOccured;

        public event EventHandler<IBlueControlDeviceError> OnBlueControlDeviceErrorEvent;

        public event EventHandler<IBlueControlDriveDirection> OnBlueControlDeviceDirectionEvent;

        public event EventHandler<IBlueControlSystemInfo> OnBlueControlSystemInfoEvent;

        /// <summary>
        /// Raised by ExecuteSequenceEvent after the caller's own callback has run.
        /// </summary>
        public event EventHandler<SequenceEventState> OnBlueControlSequenceEventStateChanged;

        public ServiceMode DeviceMode { get; set; }

        public List<DeviceAction> GrantedActions { get; }

        public abstract List<DeviceAction> GrantedChannels { get; }

        public virtual bool IsWeltario { get; }

        public virtual bool IsNorm { get; }

        public virtual bool IsIndustry { get; }

        public Dictionary<DeviceAction, string> NameForChannel { get; }

        public ServiceState ServiceState { get; set; }

        public EngineType Engine { get; set; }

        public bool IsTeached { get; set; }

        public virtual void AddObserver(IBluetoothServiceObserver bluetoothServiceObserver)
        {
        }

        public virtual void RemoveObserver(IBluetoothServiceObserver bluetoothServiceObserver)
        {
        }

        /// <summary>
        /// Reads the product class and product ID from the advertisement's serial number. A null
        /// ServiceState, product class 1, or any unlisted class gives the enum's zero value. In
        /// class 2, IDs 1 and 2 each map to their own product, and every other ID maps to the same
        /// product as ID 33. In class 3, IDs in the constant list, then ID 17, then all others each
        /// select a product.
        /// </summary>
        public virtual Product Product
        {
            get
            {
                if (ServiceState == null)
                    return 0;

                switch (ServiceState.Data.SerialNumber.ProductClass)
                {
                    case 1:
                        return (0);
                    case 2:
                        if (ServiceState.Data.SerialNumber.ProductID == 1)
                            return (Product.SUPRAMATIC_4);
                        else if (ServiceState.Data.SerialNumber.ProductID == 2)
                            return (Product.SUPRAMATIC_4_2);
                        else if (ServiceState.Data.SerialNumber.ProductID == 33)
                            return (Product.ROLLMATIC_2);
                        else
                            return (Product.ROLLMATIC_2);
                    case 3:
                        if (DeviceClassConstants.ST560ProductIDs.Contains(ServiceState.Data.SerialNumber.ProductID))
                            return (Product.ST_560);
                        else if (ServiceState.Data.SerialNumber.ProductID == 17)
                            return (Product.ST_560_DOCK_LEVELLER);
                        else
                            return (Product.ST_545);
                    default:
                        return (0);
                }
            }
        }

        /// <summary>
        /// Sends the error to the command's own non-public failure method through reflection.
        /// OnErrorOccured is not raised here.
        /// </summary>
        public virtual void RaiseErrorEvent(DeviceCommand deviceCommand, ErrorReport error) => DispatchCommandFailed(deviceCommand, error);

        public virtual void RefreshProperties(
            Action<IBluetoothService, DeviceProperties> callback = null,
            Action<DeviceCommand, ErrorReport> errorOccurred = null,
            List<byte> selectedDeviceProperties = null)
        {
            // The filter is applied at call time, before the delay. With a null filter the
            // callback gets the shared Properties object itself, so changes made before or after
            // delivery show up in it.
            var loadedProperties = FilterDeviceProperties(selectedDeviceProperties);
            // SucceedBehaviour is read when this call is made and passed as a value. Changing
            // Behaviour while the delay runs does not change this call's outcome. The same holds
            // for every ExecuteConditional call below.
            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                callback?.Invoke(this, loadedProperties);
            }, () =>
            {
                Dispatch(errorOccurred, DeviceAction.GET_PROPERTIES);
            });
        }

        public virtual void SendCommand(params DeviceCommand[] commands)
        {
            // Unlike the other methods, Behaviour is checked inside the delayed action, once for
            // each command. Its value when the delay ends decides the result. Commands are
            // completed or failed in the order given, and passing no commands does nothing.
            Delayed.Execute(() =>
            {
                foreach (var command in commands)
                {
                    if (SucceedBehaviour)
                    {
                        DispatchCommandComplete(command);
                    }
                    else
                    {
                        // The error comes from the virtual NewError, so a subclass can change the
                        // failure report that commands receive.
                        DispatchCommandFailed(command, NewError(IORouterResult.FAILED_ACTION_SEQ, "Command failed"));
                    }
                }
            });
        }

        public virtual void SetDeviceTime(Action<IBluetoothService> setDeviceTimeExecuted = null, Action<DeviceCommand, ErrorReport> errorOccured = null)
        {
            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                setDeviceTimeExecuted?.Invoke(this);
            }, () =>
            {
                Dispatch(errorOccured, DeviceAction.SET_CLOCK);
            });
        }

        /// <summary>
        /// DopNumber changes only on success, and GetDOPNumber then reads back that value. On
        /// failure the previous number stays.
        /// </summary>
        public virtual void SetDOPNumber(string dopNumber, Action<IBluetoothService> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                DopNumber = dopNumber;
                callback?.Invoke(this);
            }, () =>
            {
                Dispatch(errorOccurred, DeviceAction.BLUECONTROL_WRITE_DOP_NUMBER);
            });
        }

        public virtual void GetRootNames(Action<IBluetoothService, List<string>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                callback?.Invoke(this, new List<string>());
            }, () =>
            {
                Dispatch(errorOccurred, DeviceAction.ROOT_NAMES);
            });
        }

        /// <summary>
        /// ToList hands the caller a new list, so adding to or removing from it leaves
        /// ControlInfo's history unchanged.
        /// </summary>
        public virtual void GetMenuHistory(Action<IBluetoothService, List<IServicePropertyHistory>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                callback?.Invoke(this, ControlInfo.MenuHistory.ToList());
            }, () =>
            {
                Dispatch(errorOccurred, DeviceAction.ROOT_NAMES);
            });
        }

        public virtual void ExecuteSignalButton(DisplayButton button, Action<IBluetoothService> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                callback?.Invoke(this);
            }, () =>
            {
                Dispatch(errorOccurred, DeviceAction.BLUECONTROL_SIGNAL);
            });
        }

        /// <summary>
        /// The softwareVersion argument is not used. The same fixed text is returned for every
        /// kind.
        /// </summary>
        public void GetSerialNumber(Action<IBluetoothService, string> callback = null, SoftwareVersion softwareVersion = SoftwareVersion.CONTROL_UNIT, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                callback?.Invoke(this, "42");
            }, () =>
            {
                Dispatch(errorOccurred, DeviceAction.BLUECONTROL_READ_SERIAL_NUMBER);
            });
        }

        public virtual void GetProductionDataDisplay(Action<IBluetoothService, ProductionData> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                callback?.Invoke(this, new ProductionData(1, 1, 20, 1, 1, "1337"));
            }, () =>
            {
                Dispatch(errorOccurred, DeviceAction.READ_PRODUCTION_DATA_DISPLAY);
            });
        }

        public virtual void GetProductionDataControlUnit(Action<IBluetoothService, ProductionData> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                callback?.Invoke(this, new ProductionData(2, 1, 20, 1, 1, "1337"));
            }, () =>
            {
                Dispatch(errorOccurred, DeviceAction.READ_PRODUCTION_DATA_STRG);
            });
        }

        public virtual void GetEENumberForControlUnit(Action<IBluetoothService, string> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                callback?.Invoke(this, "🗿");
            }, () =>
            {
                Dispatch(errorOccurred, DeviceAction.BLUECONTROL_EENUMBER_BUILDGROUP_CONTROL_UNIT);
            });
        }

        public virtual void GetDailyRides(Action<IBluetoothService, List<IDailyRides>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                callback?.Invoke(this, ControlInfo.DailyRides.ToList());
            }, () =>
            {
                Dispatch(errorOccurred, DeviceAction.BLUECONTROL_READ_DAILY_RIDES);
            });
        }

        public void GetSAPManufacturerNumber(Action<IBluetoothService, string> callback = null, SoftwareVersion softwareVersion = SoftwareVersion.CONTROL_UNIT, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                callback?.Invoke(this, SapManufacturingNumber);
            }, () =>
            {
                Dispatch(errorOccurred, DeviceAction.BLUECONTROL_READ_SAP_MANUFACTURER_NUMBER_STRG);
            });
        }

        /// <summary>
        /// The key argument is not checked. New values go into the shared Properties at once,
        /// before the delay and whatever the Behaviour, so even a simulated failure leaves the
        /// values changed. The snapshot copies the entries, so it keeps the old sets even though
        /// they are replaced below.
        /// </summary>
        public void SetPropertiesForDevice(AuthenticationKey key, SortedDictionary<byte, SortedSet<short>> properties, Action<DeviceCommand> onPropertiesSetSucceeded = null, Action<DeviceCommand, ErrorReport> errorOccured = null)
        {
            var oldProperties = new SortedDictionary<byte, SortedSet<short>>(Properties);
            foreach (var (menuNumber, values) in properties)
            {
                Properties[menuNumber] = values;
            }

            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                // The informer runs before the caller's callback, so reactions from
                // AnswerFunctionMenu have already happened by then. For example, a factory reset
                // will have rewritten Properties. Example: menu 4 going from {0} to {1} is
                // reported with old {0} and new {1}.
                MenuChangedInformer.NotifyMenusChanged(oldProperties, properties);
                onPropertiesSetSucceeded?.Invoke(DeviceCommand.SetProperties(DeviceAction.SET_PROPERTIES, properties));
            }, () =>
            {
                Dispatch(errorOccured, DeviceAction.SET_PROPERTIES);
            });
        }

        public virtual void ExecuteSequenceEvent(byte menuNumber, short menuValue, Action<IBluetoothService, SequenceEventState> sequenceEventState = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            // This uses ExecuteSequenceEventDelay, which is five seconds by default, instead of
            // Delayed. Tests that want no wait must set that property instead.
            new DelayedExecution(ExecuteSequenceEventDelay).ExecuteConditional(SucceedBehaviour, () =>
            {
                MenuChangedInformer.NotifySequenceEventStarted(menuNumber, menuValue);
                // The sequence has run to its end after the delay. The callback runs before the event,
                // so the caller's own handler sees the state before other subscribers do.
                sequenceEventState?.Invoke(this, SequenceEventState.OK);
                OnBlueControlSequenceEventStateChanged?.Invoke(this, SequenceEventState.OK);
            }, () =>
            {
                Dispatch(errorOccurred, DeviceAction.BLUECONTROL_START_SEQUENCE_EVENT);
            });
        }

        public virtual void StartInitialStartUp(Action<IBluetoothService, DeviceProperties> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                callback?.Invoke(this, new DeviceProperties());
            }, () =>
            {
                Dispatch(errorOccurred, DeviceAction.BLUECONTROL_START_INITIAL_START_UP);
            });
        }

        public virtual void StartServiceMaintenance(Action<IBluetoothService> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                callback?.Invoke(this);
            }, () =>
            {
                Dispatch(errorOccurred, DeviceAction.BLUECONTROL_START_SERVICE_MAINTENANCE);
            });
        }

        /// <summary>
        /// IsConnected is left unchanged. On failure the caller's error callback gets a
        /// FAILED_TO_CONNECT report directly, not through Dispatch.
        /// </summary>
        public void Connect(Action<IDevice, DeviceConnectedParameter> connectionSucceeded = null, Action<ErrorReport> errorOccured = null)
        {
            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                connectionSucceeded?.Invoke(this, ConnectedParameter);
            }, () =>
            {
                errorOccured?.Invoke(NewError(IORouterResult.FAILED_TO_CONNECT, "Failed to connect"));
            });
        }

        public void ContinueInitialStartUp(Action<IBluetoothService, DeviceProperties, byte, short> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            byte[] buf = new byte[1];
            // A new Random is made on each call. The one random byte becomes a short value between
            // 0 and 255 that is passed to the callback.
            new Random().NextBytes(buf);

            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                callback?.Invoke(this, new DeviceProperties(), 0x00, buf[0]);
            }, () =>
            {
                Dispatch(errorOccurred, DeviceAction.BLUECONTROL_CONTINUE_INITIAL_START_UP);
            });
        }

        public void ContinueServiceMaintenance(Action<IBluetoothService, byte, short> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            byte[] buf = new byte[1];
            // As in ContinueInitialStartUp, the value passed back is a random byte from 0 to 255.
            new Random().NextBytes(buf);

            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                callback?.Invoke(this, 0x00, buf[0]);
            }, () =>
            {
                Dispatch(errorOccurred, DeviceAction.BLUECONTROL_CONTINUE_SERVICE_MAINTENANCE);
            });
        }

        /// <summary>
        /// The base class has nothing to release. Subclasses put their cleanup in Dispose(bool).
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <param name="disposing">true, to release both managed and unmanaged resources; false, to release only unmanaged resources</param>
        protected virtual void Dispose(bool disposing) { }

        public virtual void ExecuteChannel(DeviceAction Channel, AuthenticationKey key, Action<IBluetoothService> channelExecuted = null, Action<DeviceCommand, ErrorReport> errorOccured = null)
        {
            // Every channel is answered the same way, and the key is not checked. On failure the
            // requested channel itself is reported as the failed action.
            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                channelExecuted?.Invoke(this);
            }, () =>
            {
                Dispatch(errorOccured, Channel);
            });
        }

        /// <summary>
        /// There is no failure path, so the callback runs whatever the Behaviour. Properties and
        /// ControlInfo are not reset here. Only a function menu set up with AnswerFunctionMenu
        /// restores the menus.
        /// </summary>
        public virtual void FactoryReset(Action<IBluetoothService> callback = null)
        {
            Delayed.Execute(() =>
            {
                callback?.Invoke(this);
            });
        }

        public virtual void FinishInitialStartUp(Action<IBluetoothService> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                callback?.Invoke(this);
            }, () =>
            {
                Dispatch(errorOccurred, DeviceAction.BLUECONTROL_STOP_INITIAL_START_UP);
            });
        }

        public virtual void FinishServiceMaintenance(Action<IBluetoothService> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                callback?.Invoke(this);
            }, () =>
            {
                Dispatch(errorOccurred, DeviceAction.BLUECONTROL_STOP_SERVICE_MAINTENANCE);
            });
        }

        public virtual void GetAdminUser(Action<IBluetoothService, List<string>> callback = null, Action<DeviceCommand, ErrorReport> errorOccured = null)
        {
            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                callback?.Invoke(this, new List<string>());
            }, () =>
            {
                Dispatch(errorOccured, DeviceAction.ROOT_NAMES);
            });
        }

        public virtual void GetBlockedUser(Action<IBluetoothService, BlockedUsers> callback = null, Action<DeviceCommand, ErrorReport> errorOccured = null)
        {
            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                callback?.Invoke(this, new BlockedUsers());
            }, () =>
            {
                Dispatch(errorOccured, DeviceAction.GET_BLOCKLIST);
            });
        }

        public virtual void GetDeviceLogList(Action<IBluetoothService, DeviceLog> callback = null, Action<DeviceCommand, ErrorReport> errorOccured = null)
        {
            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                // A new log is built on each request, so the entries always carry the time of the
                // request.
                callback?.Invoke(this, GetDeviceLogEntries());
            }, () =>
            {
                Dispatch(errorOccured, DeviceAction.GET_LOG);
            });
        }

        /// <summary>
        /// The callback is called without a null check, so callers must pass one. A null callback
        /// throws when the delay ends, and only on the success path.
        /// </summary>
        public void GetDeviceTime(Action<DateTime, short> OnDeviceTimeReceived, Action<DeviceCommand, ErrorReport> errorOccured = null)
        {
            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                OnDeviceTimeReceived(DateTime.Now, 0);
            }, () =>
            {
                Dispatch(errorOccured, DeviceAction.GET_CLOCK);
            });
        }

        public virtual void GetDOPNumber(Action<IBluetoothService, string> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                callback?.Invoke(this, DopNumber);
            }, () =>
            {
                Dispatch(errorOccurred, DeviceAction.BLUECONTROL_READ_DOP_NUMBER);
            });
        }

        /// <summary>
        /// Success raises OnDeviceDisconnected but leaves IsConnected as it was. Failure gives a
        /// FAILED_ACTION_SEQ report straight to the callback.
        /// </summary>
        public void Disconnect(Action<ErrorReport> errorOccurred = null)
        {
            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                OnDeviceDisconnected?.Invoke(this, EventArgs.Empty);
            }, () =>
            {
                errorOccurred?.Invoke(NewError(IORouterResult.FAILED_ACTION_SEQ, "Failed to disconnect"));
            });
        }

        public virtual void GetServiceData(Action<IBluetoothService, List<IServiceData>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                callback?.Invoke(this, ControlInfo.GetServiceData());
            }, () =>
            {
                Dispatch(errorOccurred, DeviceAction.READ_SERVICE_DATA);
            });
        }

        public virtual void GetServiceDoorCyclesSinceMaintenance(Action<IBluetoothService, List<IServiceMaintenanceData>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                // The records include those added through AnswerFunctionMenu's value-1
                // subscription on this instance.
                callback?.Invoke(this, ControlInfo.MaintenanceData.ToList());
            }, () =>
            {
                Dispatch(errorOccurred, DeviceAction.BLUECONTROL_READ_MAINTENANCE_DATA);
            });
        }

        public virtual void GetServiceDoorCyclesSinceReset(Action<IBluetoothService, List<IServiceFactoryReset>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                callback?.Invoke(this, new List<IServiceFactoryReset>());
            }, () =>
            {
                Dispatch(errorOccurred, DeviceAction.BLUECONTROL_READ_FACTORY_RESET_DATA);
            });
        }

        public virtual void GetServiceErrors(Action<IBluetoothService, List<IServiceErrorData>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                callback?.Invoke(this, ControlInfo.Errors.ToList());
            }, () =>
            {
                Dispatch(errorOccurred, DeviceAction.READ_SERVICE_ERRORS);
            });
        }

        /// <summary>
        /// The version string is chosen at call time, before the delay. A change to the version
        /// properties during the delay is not reported.
        /// </summary>
        public virtual void GetSoftwareVersion(SoftwareVersion softwareVersion = SoftwareVersion.DEFAULT, Action<string> OnSoftwareVersionReceived = null, Action<DeviceCommand, ErrorReport> errorOccured = null)
        {
            // DEFAULT and CONTROL_UNIT both map to the control unit version. Any other value returns the
            // manufacturing number.
            string version = softwareVersion switch
            {
                SoftwareVersion.DISPLAY => SoftwareVersionDisplay,
                SoftwareVersion.CONTROL_UNIT => SoftwareVersionControlUnit,
                SoftwareVersion.DEFAULT => SoftwareVersionControlUnit,
                _ => SapManufacturingNumber
            };

            Delayed.ExecuteConditional(SucceedBehaviour, () =>
            {
                OnSoftwareVersionReceived?.Invoke(version);
            }, () =>
            {
                Dispatch(errorOccured, DeviceAction.SOFTWARE_VERSION);
            });
        }

        /// <summary>
        /// A null filter returns the shared object itself, so a caller that changes it changes the
        /// menus of every instance with this id. An empty list gives empty properties. A repeated
        /// index is simply written twice.
        /// </summary>
        protected virtual DeviceProperties FilterDeviceProperties(List<byte> filter)
        {
            DeviceProperties properties;
            if (filter == null)
            {
                properties = Properties;
            }
            else
            {
                properties = new DeviceProperties();
                foreach (var i in filter)
                {
                    properties[i] = Properties[i];
                }
            }
            return properties;
        }

        /// <summary>
        /// The library builds log entries only from what a device sends, so simulated entries go
        /// through that same constructor, by reflection as for the command methods below. Its
        /// timestamp counts seconds from 2000-01-01 UTC.
        /// </summary>
        private static DeviceLogEntry NewLogEntry(LogTag logTag, DateTime timeStamp, byte[] data)
        {
            // The time is converted to UTC before the subtraction. The cast to uint drops the
            // fractional seconds.
            var seconds = (uint)(timeStamp.ToUniversalTime() - new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            // This calls the non-public instance constructor that takes a ushort, a uint and a
            // byte array. If no such constructor exists, Activator throws instead of building an
            // entry.
            return (DeviceLogEntry)Activator.CreateInstance(typeof(DeviceLogEntry), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { (ushort)logTag, seconds, data }, null);
        }

        /// <summary>
        /// Simulate Device Logs
        /// </summary>
        /// <returns></returns>
        protected virtual DeviceLog GetDeviceLogEntries()
        {
            // Returns eleven entries, all stamped with the current time. Several payloads are
            // added twice in a row under the same tag.
            var deviceLog = new DeviceLog();
            var data = "010001000101".HexToArray();

            // Doppeltes Einspeichern, Anzahl wegen "operations" im Verlauf entscheidend

            var item = NewLogEntry(LogTag.RELAIS, DateTime.Now, data);
            deviceLog.Add(item);
            data = "010001000101".HexToArray();
            item = NewLogEntry(LogTag.RELAIS, DateTime.Now, data);
            deviceLog.Add(item);
            data = "0100FF0100110103FF".HexToArray();
            item = NewLogEntry(LogTag.EXECUTED_ADMIN_ACTION, DateTime.Now, data);
            deviceLog.Add(item);
            data = "0100FF0100110103FF".HexToArray();
            item = NewLogEntry(LogTag.EXECUTED_ADMIN_ACTION, DateTime.Now, data);
            deviceLog.Add(item);
            data = "0100FF010001".HexToArray();
            item = NewLogEntry(LogTag.REGISTER_ROOT, DateTime.Now, data);
            deviceLog.Add(item);
            data = "010001000002".HexToArray();
            item = NewLogEntry(LogTag.REGISTER_ROOT, DateTime.Now, data);
            deviceLog.Add(item);
            data = "010001000101".HexToArray();
            item = NewLogEntry(LogTag.REGISTER_ROOT, DateTime.Now, data);
            deviceLog.Add(item);
            data = "0100021BD1102B1BD1102B".HexToArray();
            item = NewLogEntry(LogTag.RELAIS, DateTime.Now, data);
            deviceLog.Add(item);
            data = "01000117D1102B17D1102B".HexToArray();
            item = NewLogEntry(LogTag.RELAIS, DateTime.Now, data);
            deviceLog.Add(item);
            data = "01000117D1102B1BD1102B".HexToArray();
            item = NewLogEntry(LogTag.IMPULS_WITH_CLOCK, DateTime.Now, data);
            deviceLog.Add(item);
            data = "0100010000110100FF".HexToArray();
            item = NewLogEntry(LogTag.ACTION_REJECTED, DateTime.Now, data);
            deviceLog.Add(item);

            return deviceLog;
        }

        /// <summary>
        /// A new parameter object is built on each read, from the current engine, mode and both
        /// version strings.
        /// </summary>
        private DeviceConnectedParameter ConnectedParameter =>
            new DeviceConnectedParameter(Engine, DeviceMode, SoftwareVersionControlUnit, SoftwareVersionDisplay);

        /// <summary>
        /// Lets subclasses raise the system-info event, which the base class itself never raises.
        /// </summary>
        protected void OnBlueControlSystemInfo(IBlueControlSystemInfo systemInfo)
        {
            OnBlueControlSystemInfoEvent?.Invoke(this, systemInfo);
        }

        public CallbackBehaviour Behaviour { get; set; }

        /// <summary>
        /// Anything other than Succeed counts as failure. Each method reads this once and passes
        /// the result on, except SendCommand, which reads it after the delay.
        /// </summary>
        protected bool SucceedBehaviour => Behaviour == CallbackBehaviour.Succeed;

        /// <summary>
        /// Used by SendCommand, Connect and Disconnect. The Dispatch path builds its errors through
        /// ErrorMocking directly and does not go through this method.
        /// </summary>
        protected virtual ErrorReport NewError(IORouterResult code = IORouterResult.FAILED_ACTION_SEQ, string message = "Command failed") =>
            ErrorMocking.NewError(code, message);

        /// <summary>
        /// With no error callback a simulated failure is silent: nothing is raised and nothing is
        /// thrown.
        /// </summary>
        protected static void Dispatch(Action<DeviceCommand, ErrorReport> errorOccurred, DeviceAction action)
        {
            if (errorOccurred != null)
                ErrorMocking.Dispatch(errorOccurred, action);
        }

        private static void DispatchCommandComplete(DeviceCommand command)
        {
            InvokePrivateDeviceCommandMethod("dispatchComandComplete", command);
        }

        private static void DispatchCommandFailed(DeviceCommand command, ErrorReport error)
        {
            InvokePrivateDeviceCommandMethod("dispatchCommandFailed", command, new[] { error });
        }

        /// <summary>
        /// The method name must match a non-public instance method on the command type exactly. If
        /// no such method exists, InvalidImplementationException is thrown. A null parameters array
        /// suits a method with no arguments. Exceptions thrown inside the invoked method reach the
        /// caller wrapped in TargetInvocationException.
        /// </summary>
        private static void InvokePrivateDeviceCommandMethod(string methodName, DeviceCommand command, object[] parameters = null)
        {
            var commandType = typeof(DeviceCommand);
            var method = commandType.GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance);
            if (method == null)
            {
                throw new InvalidImplementationException($"Unable to find private method {methodName} at {nameof(DeviceCommand)} class");
            }

            method.Invoke(command, parameters);
        }

    }
}
