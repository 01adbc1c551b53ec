namespace Torvitec.BleApp.Core.Models
{
    /// <summary>
    /// The representation types of diagnostics data items.
    /// </summary>
    public enum DiagnosticsDataRepresentationType
    {
        /// <summary>
        /// Learning trip.
        /// </summary>
        LEARNING_TRIP = 0,

        /// <summary>
        /// Maintenance.
        /// </summary>
        MAINTENANCE = 1,

        /// <summary>
        /// Information.
        /// </summary>
        INFO = 2,

        /// <summary>
        /// Ride up.
        /// </summary>
        RIDE_UP = 3,

        /// <summary>
        /// Ride down.
        /// </summary>
        RIDE_DOWN = 4,

        /// <summary>
        /// Ventilation.
        /// </summary>
        VENTILATION = 5,

        /// <summary>
        /// Error.
        /// </summary>
        ERROR = 6,

        /// <summary>
        /// All fine.
        /// </summary>
        ALL_FINE = 7,

        /// <summary>
        /// No representation.
        /// </summary>
        NONE = 8,
    }
}
