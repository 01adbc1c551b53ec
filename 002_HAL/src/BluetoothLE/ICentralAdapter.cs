using System;
using HAL.BluetoothLE.events;

namespace HAL.BluetoothLE
{
    /// <summary>
    /// The platform's BLE central: scans for devices and connects to them. Connection outcomes of
    /// every device are raised on the same events; listeners compare the device id.
    /// </summary>
    public interface ICentralAdapter
    {
        event EventHandler<DeviceDiscoveredEventArgs> OnDeviceDiscovered;

        event EventHandler<DeviceConnectionEventArgs> OnDeviceConnected;

        event EventHandler<DeviceConnectionEventArgs> OnDeviceDisconnected;

        event EventHandler<DeviceConnectionEventArgs> OnDeviceFailedToConnect;

        event EventHandler OnScanTimeoutElapsed;

        /// <summary>
        /// Scans for devices advertising one of the given service uuids.
        /// </summary>
        void StartScanningForDevices(params string[] serviceUuids);

        void StopScanningForDevices();

        void ConnectToDevice(IDevice device);

        void DisconnectDevice(IDevice device);
    }
}
