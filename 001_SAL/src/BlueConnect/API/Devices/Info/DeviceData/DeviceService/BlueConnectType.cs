namespace SAL.BlueConnect.API.Devices.Info.DeviceData.DeviceService
{
    /// <summary>
    /// Determines the explicit hardware
    /// </summary>
    public enum BlueConnectType
    {
        /// <summary>
        /// Members have no explicit values, so they are numbered 0, 1 and 2 in declaration order.
        /// Inserting or reordering a member renumbers the ones after it.
        /// </summary>
        BlueControl,
        TelnoTra,
        UNKNONWN
    }
}
