using System;
using System.ComponentModel;

namespace Torvitec.App.Core.BlueConnect.Connectivity
{
    /// <summary>
    /// Tracking the connectivity of a device
    /// </summary>
    public interface IConnectivityTracker : IConnectivityInfo, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Indicating that a device is determined to be unavailable
        /// </summary>
        event EventHandler<DeviceProximityStateEventArgs> DeviceLost;
        /// <summary>
        /// Settable, so a tracker can be rebound to another proximity state after creation;
        /// DeviceLost and IsConnected are meant to reflect the state currently assigned.
        /// </summary>
        IDeviceProximityState ProximityState { get; set; }

        /// <summary>
        /// Notifying a device has gone into the proximity and thus is available
        /// </summary>
        void NotifyIsInProximity(IDeviceProximityState state);

        /// <summary>
        /// Notifying a concerned device is outside the proximity, which means it should not be available anymore
        /// </summary>
        void NotifyIsOutOfProximity(IDeviceProximityState state);
    }
}
