/*
 * Holds a device's identity and the nullable time it was last seen in proximity.
 */
using System;

namespace Torvitec.App.Core.BlueConnect.Connectivity
{
    /// <summary>
    /// Holding the state
    /// </summary>
    public interface IDeviceProximityState
    {
        Guid DeviceId { get; }
        DateTimeOffset? LatestProximityTimestamp { get; set; }
    }
}
