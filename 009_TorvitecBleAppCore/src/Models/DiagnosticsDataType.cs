namespace Torvitec.BleApp.Core.Models
{
    /// <summary>
    /// The types of diagnostics data.
    /// </summary>
    public enum DiagnosticsDataType
    {
        /// <summary>
        /// Errors.
        /// </summary>
        ERRORS = 0,

        /// <summary>
        /// Service data.
        /// </summary>
        SERVICE_DATA = 1,

        /// <summary>
        /// Menu history.
        /// </summary>
        MENU_HISTORY = 2,

        /// <summary>
        /// Daily rides.
        /// </summary>
        DAILY_RIDES = 3,

        /// <summary>
        /// Learning trip.
        /// </summary>
        LEARNING_TRIP = 4,

        /// <summary>
        /// Hint.
        /// </summary>
        HINT = 5,
    }
}
