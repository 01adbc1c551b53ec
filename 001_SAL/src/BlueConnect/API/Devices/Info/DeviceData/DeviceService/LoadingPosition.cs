namespace SAL.BlueConnect.API.Devices.Info.DeviceData.DeviceService
{
    /// <summary>
    /// Determines the loading position
    /// </summary>
    public enum LoadingPosition : byte
    {
        /// <summary>
        /// Position is not defined
        /// </summary>
        UNDEFINED_POSITION = 0x00,

        /// <summary>
        /// Idle Position 
        /// </summary>
        IDLE_POSITION = 0x01,

        /// <summary>
        /// Loading Position
        /// </summary>
        LOADING_POSITION = 0x02
    }
}
