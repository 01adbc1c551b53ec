namespace SAL.BlueConnect.API.Devices.Info.DeviceData.DeviceService
{
    /// <summary>
    /// Locking Element State
    /// </summary>
    public enum LockingElementState : byte
    {
        /// <summary>
        /// State Undefined
        /// </summary>
        UNDEFINED = 0x00,

        /// <summary>
        /// Timeout unlock
        /// </summary>
        TIMEOUT_UNLOCKING = 0x01,

        /// <summary>
        /// Timeout lock
        /// </summary>
        TIMEOUT_LOCKING = 2,

        /// <summary>
        /// Deactivated
        /// </summary>
        LOCKING_NOT_ACTIVE = 3,

        /// <summary>
        /// Device has no locking option
        /// </summary>
        LOCKING_NOT_AVAILABLE = 4,

        /// <summary>
        /// activated
        /// </summary>
        LOCKED = 5,

        /// <summary>
        /// activated and released
        /// </summary>
        UNLOCKED = 6
    }
}
