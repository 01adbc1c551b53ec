namespace SAL.BlueConnect.API.Devices.Info.DeviceData.DeviceService
{
    /// <summary>
    /// Determines the device product
    /// </summary>
    public enum ProductType
    {
        /// <summary>
        /// Blue Connect
        /// </summary>
        WELTARIO,

        /// <summary>
        /// Serie 4
        /// </summary>
        Supramatic_Serie_4,

        /// <summary>
        /// Rollmatic 2 
        /// </summary>
        Rollmatic_2,

        /// <summary>
        /// ST560
        /// </summary>
        ST560,

        /// <summary>
        /// ST560 Dock Leveller
        /// </summary>
        ST560_DOCK_LEVELLER,

        /// <summary>
        /// ST545
        /// </summary>
        ST545
    }
}
