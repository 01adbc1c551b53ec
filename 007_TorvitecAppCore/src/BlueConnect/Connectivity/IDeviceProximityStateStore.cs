using System;

namespace Torvitec.App.Core.BlueConnect.Connectivity
{
    /// <summary>  
    /// Manages a central store of all connectivity state objects
    /// </summary>  
    public interface IDeviceProximityStateStore
    {
        /// <summary>
        /// Returns the state for the given device id, adding one when none exists, so repeated
        /// calls with one id target one entry.
        /// </summary>
        IDeviceProximityState AddOrUpdate(Guid deviceId);
    }
}
