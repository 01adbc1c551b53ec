namespace Torvitec.App.Core.BlueConnect.Connectivity
{
    /// <summary>
    /// A factory creating connectivity trackers
    /// </summary>
    public interface IConnectivityTrackerFactory
    {
        /// <summary>
        /// Each tracker is created for one proximity state; its DeviceId identifies the tracked
        /// device.
        /// </summary>
        IConnectivityTracker CreateTracker(IDeviceProximityState proximityState);
    }
}
