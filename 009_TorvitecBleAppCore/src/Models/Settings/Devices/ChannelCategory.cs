namespace Torvitec.BleApp.Core.Models.Settings.Devices
{
    /// <summary>
    /// The category of a channel.
    /// </summary>
    public enum ChannelCategory
    {
        /// <summary>
        /// Gate.
        /// </summary>
        Gate = 1,

        /// <summary>
        /// Light.
        /// </summary>
        Light = 2,

        /// <summary>
        /// Door.
        /// </summary>
        Door = 3,

        /// <summary>
        /// Other.
        /// </summary>
        Other = 4,

        /// <summary>
        /// Partial opening.
        /// </summary>
        Partial = 5,

        /// <summary>
        /// Open.
        /// </summary>
        Open = 6,

        /// <summary>
        /// Close.
        /// </summary>
        Close = 7,

        /// <summary>
        /// Ventilation position.
        /// </summary>
        VentilationPosition = 8,
    }
}
