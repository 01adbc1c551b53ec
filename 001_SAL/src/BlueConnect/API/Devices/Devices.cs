/*
 * Declares the numeric codes of the Bluetooth command layer and the device explorer contract.
 * DeviceAction puts a group in its upper 16 bits and a command in its lower 16 bits: 0x0001 holds
 * general commands, 0x0003 holds the BlueControl commands and 0x0004 holds the channel defaults.
 * The smaller enums type the parameters of IBluetoothService methods. IDeviceExplorer scans for
 * devices and finds them by id or by QR code.
 */
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.API.Devices.Info;
using System;
using System.Collections.Generic;

namespace SAL.BlueConnect.API.Devices
{
    public enum DeviceExplorerStorageType
    {
        BINARY_STORAGE = 0,

        CACHED_STORAGE = 1,

        SQLITE_STORAGE = 2
    }

    /// <summary>
    /// Typed as uint so that UNKNOWN = 0xFFFFFFFF fits; any uint can still be cast to DeviceAction,
    /// so a value outside this list can occur.
    /// </summary>
    public enum DeviceAction : uint
    {
        ENABLE_NOTIFICATIONS = 0x00,

        /// <summary>
        /// Router-only actions without IO service: a sequence opening with AUTHENTICATE gets no
        /// ENABLE_NOTIFICATIONS put in front; DELAY sends nothing and waits for the next notification.
        /// </summary>
        AUTHENTICATE = 0x02,

        DELAY = 0x03,

        REGISTER_ROOT = 0x00010001,

        CHANNEL_1 = 0x00010011,

        CHANNEL_2 = 0x00010012,

        CHANNEL_3 = 0x00010013,

        CHANNEL_4 = 0x00010014,

        CHANNEL_5 = 0x00010015,

        CHANNEL_6 = 0x00010016,

        GET_LOG = 0x00010021,

        SET_CLOCK = 0x00010022,

        GET_CLOCK = 0x00010023,

        GET_BLOCKLIST = 0x00010024,

        BLOCK_ROOT = 0x00010025,

        BLOCK_USER = 0x00010026,

        BLOCK_OTK = 0x00010027,

        GET_PROPERTIES = 0x00010028,

        SET_PROPERTIES = 0x00010029,

        GET_SELECTED_PROPERTIES = 0x0001002C,

        SET_CLOCK_TIMEZONE = 0x0001002D,

        GET_CLOCK_TIMEZONE = 0x0001002E,

        SOFTWARE_VERSION = 0x0001002A,

        FACTORY_RESET = 0x0001002B,

        ROOT_NAMES = 0x00010031,

        REBOOT = 0x00010032,

        DFU_RESET = 0x00010033,

        SOFTWARE_VERSION_STRG = 0x00010040,

        SOFTWARE_VERSION_DISPLAY = 0x00010041,

        READ_SERVICE_DATA = 0x00010042,

        READ_SERVICE_ERRORS = 0x00010043,

        READ_PRODUCTION_DATA_STRG = 0x00010044,

        READ_PRODUCTION_DATA_DISPLAY = 0x00010045,

        SET_REGISTER_KEY = 0x00020001,

        UNKNOWN = 0xFFFFFFFF,

        //Product.BLUE_CONTROL
        BLUECONTROL_ENABLE_NOTIFICATIONS = 0x00,

        /// <summary>
        /// The START, CONTINUE and STOP codes for initial start-up are 0x01, 0x08 and 0x0B in the
        /// 0x0003 group; each service-maintenance code sits one above its counterpart (0x02, 0x09
        /// and 0x0C).
        /// </summary>
        BLUECONTROL_START_INITIAL_START_UP = 0x00030001,

        BLUECONTROL_START_SERVICE_MAINTENANCE = 0x00030002,

        BLUECONTROL_CONTINUE_INITIAL_START_UP = 0x00030008,

        BLUECONTROL_CONTINUE_SERVICE_MAINTENANCE = 0x00030009,

        BLUECONTROL_STOP_INITIAL_START_UP = 0x0003000B,

        BLUECONTROL_STOP_SERVICE_MAINTENANCE = 0x0003000C,

        BLUECONTROL_READ_PROPERTIES = 0x00030011,

        BLUECONTROL_SET_PROPERTIES = 0x00030012,

        BLUECONTROL_START_SEQUENCE_EVENT = 0x00030013,

        BLUECONTROL_SET_UUID = 0x00030014,

        BLUECONTROL_READ_DISPLAY = 0x00030015,

        BLUECONTROL_LEARNING_TRIP_STATE = 0x00030016,

        BLUECONTROL_READ_MAINTENANCE_DATA = 0x00030017,

        BLUECONTROL_READ_FACTORY_RESET_DATA = 0x00030018,

        BLUECONTROL_READ_SERVICE_DATA = 0x00030019,

        BLUECONTROL_READ_ERROR_DATA = 0x0003001A,

        BLUECONTROL_READ_DOP_NUMBER = 0x0003001B,

        BLUECONTROL_WRITE_DOP_NUMBER = 0x0003001C,

        BLUECONTROL_SOFTWARE_VERSION_STRG = 0x0003001D,

        BLUECONTROL_SOFTWARE_VERSION_DISPLAY = 0x0003001E,

        BLUECONTROL_SIGNAL = 0x0003001F,

        BLUECONTROL_READ_SELECTED_PROPERTIES = 0x00030020,

        BLUECONTROL_READ_MENU_HISTORY = 0x00030021,

        BLUECONTROL_READ_SERIAL_NUMBER = 0x00030022,

        BLUECONTROL_EENUMBER_BUILDGROUP_CONTROL_UNIT = 0x00030023,

        BLUECONTROL_READ_DAILY_RIDES = 0x00030024,

        BLUECONTROL_READ_SERIAL_NUMBER_DISPLAY = 0x00030025,

        BLUECONTROL_READ_SAP_MANUFACTURER_NUMBER_DISPLAY = 0x00030026,

        BLUECONTROL_READ_SAP_MANUFACTURER_NUMBER_STRG = 0x00030027,

        /// <summary>
        /// BLUECONTROL_ENABLE_NOTIFICATIONS shares 0x00 with ENABLE_NOTIFICATIONS, and 0x01 appears
        /// only here; when two members have equal values, Enum.ToString may return either name, so
        /// compare values rather than names.
        /// </summary>
        BLUECONTROL_DISABLE_NOTIFICATIONS = 0x01,

        /// <summary>
        /// Channels the app's channel defaults know (0x0004 group). Their low 16 bits equal those
        /// of CHANNEL_1 to CHANNEL_6, which a log entry therefore keeps meaning.
        /// </summary>
        Supply = 0x00040011,

        Status = 0x00040012,

        /// <summary>
        /// The low 16 bits are 0x00040013 &amp; 0xFFFF = 0x0013, the same as CHANNEL_3
        /// (0x00010013).
        /// </summary>
        DC_PWM = 0x00040013,

        UmBatRead = 0x00040014,

        UmBatPower = 0x00040015,

        LogData = 0x00040016
    }

    /// <summary>
    /// The default argument of GetSoftwareVersion is DEFAULT; for GetSerialNumber and
    /// GetSAPManufacturerNumber it is CONTROL_UNIT.
    /// </summary>
    public enum SoftwareVersion
    {
        DEFAULT = 0,

        DISPLAY = 1,

        CONTROL_UNIT = 2
    }

    /// <summary>
    /// No member is 0, so default(LogTag) matches no tag; the values run from 1 to 9 without gaps.
    /// </summary>
    public enum LogTag
    {
        REGISTER_ROOT = 0x01,

        RELAIS = 0x02,

        BLOCKED_ADMIN = 0x3,

        BLOCKED_USER = 0x4,

        BLOCKED_OTK = 0x5,

        EXECUTED_ADMIN_ACTION = 0x6,

        CLOCKTIME_CHANGED = 0x7,

        ACTION_REJECTED = 0x8,

        IMPULS_WITH_CLOCK = 0x09
    }

    /// <summary>
    /// Byte-sized argument of ExecuteSignalButton; UNDEFINED = 0 is the default value.
    /// </summary>
    public enum DisplayButton : byte
    {
        UNDEFINED = 0,

        OPEN = 1,

        STOP = 2,

        CLOSE = 3,

        PARTIAL = 4,

        PROGRAMM = 5,

        BLUETOOTH = 6
    }

    public enum DataType
    {
        BLE_ADVERTISEMENT = 0,
        UNKNOWN = 1,
    }

    public enum Signal : byte
    {
        UNDEFINED = 0,

        BUTTON = 1
    }

    /// <summary>
    /// Based on ushort; NONE is 1, so a zero value names no mode, and TELNOTRA takes 0xFFFF, the
    /// largest ushort.
    /// </summary>
    public enum ServiceMode : ushort
    {
        NONE = 0x01,

        INITIAL_START_UP = 0x02,

        SERVICE_MAINTENANCE = 0x03,

        TELNOTRA = 0xFFFF,
    }

    /// <summary>
    /// Used by the sequence callback and by OnBlueControlSequenceEventStateChanged; OK is 0 and is
    /// therefore the default.
    /// </summary>
    public enum SequenceEventState
    {
        OK = 0x00,

        ERROR = 0x01,

        RUNNING = 0x02
    }


    /// <summary>
    /// StartScanning and StopScanning drive discovery, and OnDeviceFound and OnDeviceLost carry
    /// DeviceEventArgs.
    /// </summary>
    public interface IDeviceExplorer
    {
        SAL.BlueConnect.API.Keys.IKeyChain KeyChain { get; }

        DeviceExplorerSettings Settings { get; }

        event EventHandler<DeviceEventArgs> OnDeviceFound;

        event EventHandler<DeviceEventArgs> OnDeviceLost;

        event EventHandler OnDiscoverStarted;

        event EventHandler OnDiscoverFinished;

        IDevice DeviceById(Guid Id);

        void StartScanning();

        void StopScanning();

        IDevice GetDeviceFromCodeScanWithoutNewBLEScan(string qrCode);

        /// <summary>
        /// Returns a Guid, the same type that DeviceById accepts.
        /// </summary>
        Guid CreateDeviceIdFromQrCode(string qrCode);

        /// <summary>
        /// Despite its name, this takes a SerialNumber rather than a Guid device id.
        /// </summary>
        List<DeviceAction> GrantedChannelsForDeviceId(SAL.BlueConnect.API.Devices.BluetoothDevice.SerialNumber serialNumber);
    }
}
