namespace SAL.BlueConnect.API.Devices.Info.DeviceData.DeviceService
{
    /// <summary>
    /// Determines hydraulic fault condition
    /// </summary>
    public enum HydraulicFaultCondition : byte
    {
        /// <summary>
        /// All values valid
        /// </summary>
        NONE = 0x00,

        /// <summary>
        /// No Load valid - Load can be changed
        /// </summary>
        FLOATING = 0x01,

        /// <summary>
        /// No Load valid - Load fixed 
        /// </summary>
        FIXED = 0x02
    }
}
