using System;

namespace SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces
{
    /// <summary>
    /// A single recorded daily ride: the direction the gate drove and when it did so.
    /// </summary>
    public interface IDailyRides
    {
        /// <summary>
        /// Gets the value that determines the drive direction
        /// </summary>
        DriveDirection DriveDirection { get; }

        /// <summary>
        /// Gets the timestamp when daily ride has been made
        /// </summary>
        DateTime Timestamp { get; }
    }
}
