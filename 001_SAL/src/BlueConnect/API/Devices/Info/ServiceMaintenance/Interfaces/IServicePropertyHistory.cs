using System;

namespace SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces
{
    /// <summary>
    /// Old and new values are signed 16-bit, so a changed menu value can be negative, with a range
    /// of -32768 to 32767.
    /// </summary>
    public interface IServicePropertyHistory
    {
        /// <summary>
        /// Gets the menu group number
        /// </summary>
        byte MenuGroupNumber { get; }

        /// <summary>
        /// Gets the old value
        /// </summary>
        short ValueOld { get; }

        /// <summary>
        /// Gets the new value
        /// </summary>
        short ValueNew { get; }

        /// <summary>
        /// Gets the timestamp of the changed property
        /// </summary>
        DateTime Timestamp { get; }
    }
}
