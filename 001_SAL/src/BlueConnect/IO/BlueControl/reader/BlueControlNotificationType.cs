/*
 * Notification types on the BlueControl channel, each identified by a ushort code that fits the
 * two-byte action field in BlueControlConstants. Codes from 0x01 upward cover properties,
 * sequences, start-up, service and maintenance data and device identity. The 0xE0xx codes are
 * events, the 0xF0xx codes are errors, and 0xFFFF is UNKNOWN.
 */
namespace SAL.BlueConnect.IO.BlueControl.reader
{
    public enum BlueControlNotificationType : ushort
    {
        PROPERTIES_OK = 0x01,

        PROPERTIES_ERROR = 0x02,

        /// <summary>
        /// List data arrives as one item type, such as PROPERTIES, followed by a matching _END type
        /// that marks the end of that list.
        /// </summary>
        PROPERTIES = 0x03,

        PROPERTIES_END = 0x04,

        SEQUENCE_EVENT_OK = 0x05,

        SEQUENCE_EVENT_ERROR = 0x06,

        INITAL_STARTUP_STARTED = 0x07,

        SERVICE_MAINTENANCE_STARTED = 0x08,

        NOTIFICATION_ENABLED = 0x09,

        UUID_OK = 0x0a,

        SEQUENCE_EVENT_RUNNING = 0x0b,

        INITIAL_STARTUP_CONTINUED = 0x0c,

        SERVICE_MAINTENANCE_CONTINUED = 0x0d,

        SERVICE_MAINTENANCE_DATA = 0x0e,

        SERVICE_MAINTENANCE_DATA_END = 0x0f,

        SERVICE_FACTORY_RESET_DATA = 0x10,

        SERVICE_FACTORY_RESET_DATA_END = 0x11,

        SERVICE_DATA = 0x12,

        SERVICE_DATA_END = 0x13,

        SERVICE_ERROR_DATA = 0x14,

        SERVICE_ERROR_DATA_END = 0x15,

        INITIAL_STARTUP_FINISHED = 0x16,

        SERVICE_MAINTENANCE_FINISHED = 0x17,

        READ_DOP_NUMBER = 0x18,

        WRITE_DOP_NUMBER_SUCCEEDED = 0x19,

        /// <summary>
        /// This member jumps from 0x19 to 0x20, so the codes 0x1A to 0x1F have no name, and casting
        /// such a code gives an unnamed enum value.
        /// </summary>
        WRITE_DOP_NUMBER_ERROR = 0x20,

        SOFTWARE_VERSION = 0x21,

        READ_MENU_HISTORY = 0x22,

        READ_MENU_HISTORY_END = 0x23,

        SERIAL_NUMBER = 0x24,

        EENUMBER_BUILDGROUP_CONTROL_UNIT = 0x25,

        /// <summary>
        /// Daily ride received
        /// </summary>
        DAILY_RIDES = 0x26,

        /// <summary>
        /// Marks the end of daily ride list
        /// </summary>
        DAILY_RIDES_END = 0x27,

        SIGNAL_ACKNOWLEDGE = 0x28,

        SAP_MANUFACTURER_NUMBER = 0x29,

        // EVENT and ERROR block
        EVENT_NOTIFY = 0xe001,

        EVENT_NOTIFY_SEQUENCE_OK = 0xe002,

        EVENT_NOTIFY_SEQUENCE_NOK = 0xe003,

        /// <summary>
        /// ERROR and PROTOCOL_ERROR make up the 0xF0xx error block.
        /// </summary>
        ERROR = 0xF001,

        PROTOCOL_ERROR = 0xf002,

        /// <summary>
        /// 0xFFFF is the largest ushort value.
        /// </summary>
        UNKNOWN = 0xffff
    }
}
