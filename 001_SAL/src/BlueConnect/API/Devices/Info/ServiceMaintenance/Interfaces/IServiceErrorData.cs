using System;

namespace SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces
{
    /// <summary>
    /// A single logged error. MainGroup, SubGroup and Priority are raw bytes with no mapping here.
    /// ErrorType uses the ServiceErrorCategory bit values.
    /// </summary>
    public interface IServiceErrorData
    {
        /// <summary>
        /// Gets the main group
        /// </summary>
        byte MainGroup { get; }

        /// <summary>
        /// Gets the sub group 
        /// </summary>
        byte SubGroup { get; }

        /// <summary>
        /// Gets the priority
        /// </summary>
        byte Priority { get; }

        /// <summary>
        /// Gets the timestamp
        /// </summary>
        DateTime Timestamp { get; }

        /// <summary>
        /// Gets the error type
        /// </summary>
        ServiceErrorCategory ErrorType { get; }
    }
}
