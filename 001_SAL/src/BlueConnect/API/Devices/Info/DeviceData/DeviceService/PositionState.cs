namespace SAL.BlueConnect.API.Devices.Info.DeviceData.DeviceService
{
    /// <summary>
    /// Determines the Position State
    /// </summary>
    public enum PositionState : byte
    {
        /// <summary>
        /// Position is not defined
        /// </summary>
        UNDEFINED_POSITION = 0x00,

        /// <summary>
        /// Not teached start up required
        /// </summary>
        NOT_TEACHED = 0x01,

        /// <summary>
        /// Not Referenced
        /// </summary>
        UNREFERENCED = 0x02,

        /// <summary>
        /// Fully Open
        /// </summary>
        OPEN = 0x03,

        /// <summary>
        /// Fully Closed
        /// </summary>
        CLOSED = 0x04,

        /// <summary>
        /// Partially Height
        /// </summary>
        PARTIALLY_OPEN = 0x05,

        /// <summary>
        /// Ventilation position 
        /// </summary>
        VENTILATION_POSITION = 0x06,

        /// <summary>
        /// Intermediate position
        /// </summary>
        INTERMEDIATE_POSITION = 0x07,

        /// <summary>
        /// Value 0x08 follows INTERMEDIATE_POSITION (0x07). DriveDirection.RWA has the same name
        /// but a different number (0x05), so the two enums cannot be cast into each other.
        /// </summary>
        RWA_POSITION = 0x08,

        /// <summary>
        /// Moving towards open
        /// </summary>
        OPENING = 0x09,

        /// <summary>
        /// Moving towards closed
        /// </summary>
        CLOSING = 0x0A
    }
}
