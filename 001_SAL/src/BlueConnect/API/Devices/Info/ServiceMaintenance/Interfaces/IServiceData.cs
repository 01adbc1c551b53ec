using System;

namespace SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces
{
    /// <summary>
    /// A single service counter entry. How Value is read depends on ServiceType, and some types are
    /// named as timestamps although Value is a uint.
    /// </summary>
    public interface IServiceData
    {

        /// <summary>
        /// Gets the service type
        /// </summary>
        ServiceType ServiceType { get; }

        /// <summary>
        /// Gets the value
        /// </summary>
        uint Value { get; }

        /// <summary>
        /// Gets the timestamp
        /// </summary>
        DateTime Timestamp { get; }
    }
}
