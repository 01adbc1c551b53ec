namespace SAL.BlueConnect.IO.Signed
{
    /// <summary>
    /// Enumeration encapsulating notification types
    /// </summary>
    public enum SignedNotificationType : ushort
    {
        /// <summary>
        /// Gate state changed
        /// </summary>
        GATE_STATE = 0x01,

        /// <summary>
        /// The root key for this device
        /// </summary>
        ROOT_KEY = 0x02,

        /// <summary>
        /// The clock data
        /// </summary>
        CLOCK_DATA = 0x03,

        /// <summary>
        /// The notification has been enabled for this channel
        /// </summary>
        ENABLED = 0x04,

        /// <summary>
        /// Request the current clock from the gate
        /// </summary>
        REQUEST_CLOCK = 0x05,

        /// <summary>
        /// Logs entries for the given log space
        /// </summary>
        LOG = 0x06,

        /// <summary>
        /// The end of the log
        /// </summary>
        LOG_END = 0x07,

        /// <summary>
        /// Block this root key
        /// </summary>
        BLOCK_ROOT = 0x08,

        /// <summary>
        /// Block this user key
        /// </summary>
        BLOCK_USER = 0x09,

        /// <summary>
        /// Return the block list
        /// </summary>
        BLOCK_LIST = 0x0A,

        /// <summary>
        /// Returns the last element of the block list
        /// </summary>
        BLOCK_LIST_END = 0x0B,

        /// <summary>
        /// Return the names list
        /// </summary>
        NAMES_LIST = 0x0C,

        /// <summary>
        /// Returns the last element of the names list
        /// </summary>
        NAMES_LIST_END = 0x0D,

        /// <summary>
        /// Indicates that the factory reset was ok
        /// </summary>
        FACTORY_RESET = 0x0E,

        /// <summary>
        /// Reveals the gate's software version number
        /// </summary>
        SOFTWARE_VERSION = 0x0F,

        /// <summary>
        /// Reveals the gate's property list for a specific channel
        /// </summary>
        PROPERTIES_LIST = 0x10,

        /// <summary>
        /// Marks the end of the properties list
        /// </summary>
        PROPERTIES_LIST_END = 0x11,

        /// <summary>
        /// Tells if update was successfully
        /// </summary>
        PROPERTY_ACCEPTED = 0x12,

        /// <summary>
        /// Tells if updates were invalid
        /// </summary>
        PROPERTIES_INVALID = 0x13,

        /// <summary>
        /// Indicates wether it is possible to register a new root. 
        /// Possible when end user unlock button on gate is depressed
        /// </summary>
        ROOT_REGISTRATION_POSSIBLE = 0x14,

        /// <summary>
        /// Block otk using otk id
        /// </summary>
        BLOCK_OTK = 0x15,

        /// <summary>
        /// Indicates wether the imprint from recent received clock value lies in the past
        /// </summary>
        IMPULS_INVALID_CLOCK = 0x16,

        /// <summary>
        /// Command to receive a timeframe based signature
        /// </summary>
        SIGNATURE = 0x17,

        /// <summary>
        /// Last signature received
        /// </summary>
        SIGNATURE_END = 0x18,

        #region Service block

        /// <summary>
        /// Requests the service data from the gate
        /// </summary>
        SERVICE_DATA = 0x1B,

        /// <summary>
        /// Received the end of gate service data 
        /// </summary>
        SERVICE_DATA_END = 0x1C,

        /// <summary>
        /// Received gate service error data
        /// </summary>
        SERVICE_ERROR = 0x19,

        /// <summary>
        /// Received the end of gate service error data
        /// </summary>
        SERVICE_ERROR_END = 0x1A,

        #endregion

        /// <summary>
        /// Gets the software version of the display component of the gate
        /// </summary>
        SOFTWARE_VERSION_DISPLAY = 0x1D,

        /// <summary>
        /// Gets the software version of the control unit component of the gate
        /// </summary>
        SOFTWARE_VERSION_CONTROL_UNIT = 0x1E,

        /// <summary>
        /// Gets the production data of the control unit
        /// </summary>
        PRODUCTION_DATA_CONTROL_UNIT = 0x1F,

        /// <summary>
        /// Get the production data of the display
        /// </summary>
        PRODUCTION_DATA_DISPLAY = 0x20,

        /// <summary>
        /// Returns the local timezone of the gate
        /// </summary>
        CLOCKDATA_TIMEZONE = 0x21,

        #region Error block

        /// <summary>
        /// The control unit got an action id which is not defined in the signed protocol
        /// </summary>
        UNKNOWN_ACTION = 0xfff2,

        /// <summary>
        /// Max user with root key in block list has been reached
        /// </summary>
        MAX_USER = 0xfffd,

        /// <summary>
        /// Internal error on control unit has been occurred
        /// </summary>
        INTERNAL_ERROR = 0xfffe,

        /// <summary>
        /// Something failed
        /// </summary>
        FAILED = 0xffff,

        /// <summary>
        /// The error block sits at 0xff00 and above, and its members are not declared in numeric
        /// order. The sequence is 0xfff2, 0xfffd, 0xfffe, 0xffff, then 0xfffc here, 0xff03, 0xff04,
        /// 0xff00, 0xff01, 0xfffb and 0xfffa. A new code must be checked against every value in
        /// this block, not just its neighbours.
        /// </summary>
        ADMIN_INVALID = 0xfffc,

        /// <summary>
        /// Sits in the 0xff0x group together with TIME_EXPIRED 0xff00, TIME_INVALID 0xff01 and
        /// SECURITY_ERROR 0xff04. Value 0xff02 is not used.
        /// </summary>
        USER_OR_OTK_INVALID = 0xff03,

        /// <summary>
        /// 0xff04 comes right after 0xff03. The 0xff00 to 0xff04 group is spread across the block
        /// rather than declared together.
        /// </summary>
        SECURITY_ERROR = 0xff04,

        /// <summary>
        /// Time slot has been exceeded so a new authentication is needed
        /// </summary>
        TIME_EXPIRED = 0xff00,

        /// <summary>
        /// Indicates the time is not correct in this timeframe
        /// </summary>
        TIME_INVALID = 0xff01,

        /// <summary>
        /// Counts downward from the top of the range: 0xfffd MAX_USER, 0xfffc, then 0xfffb here.
        /// </summary>
        OTK_BLOCKLIST_FULL = 0xfffb,

        /// <summary>
        /// 0xfffa is the lowest value in the 0xfffx group. The service block above is declared out
        /// of order as well: 0x1B and 0x1C come before 0x19 and 0x1A.
        /// </summary>
        TIMEZONE_NOK = 0xfffa,

        #endregion
    }
}
