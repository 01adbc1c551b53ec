/*
 * Describes one Bluetooth device: its identity, connection state and signal strength, the events
 * raised when these change, and its IBluetoothService. Because it is an IBluetoothServiceObserver,
 * it can be registered through that service's AddObserver.
 */
using SAL.BlueConnect.API.Keys;
using System;
using UTIL.StateReportHandling;


namespace SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces
{
    public interface IDevice : IDisposable, IBluetoothServiceObserver
    {
        Guid DeviceId { get; }

        Guid InternalId { get;  }

        bool IsConnected { get; }

        int SignalStrength { get; }

        IBluetoothService BluetoothService { get; }

        event Action<DeviceConnectedParameter> OnDeviceConnected;

        event EventHandler OnDeviceDisconnected;

        event EventHandler<ErrorEventArgs> OnDeviceConnectionFailed;

        event EventHandler OnBroadCastChanged;

        event EventHandler OnBluetoothServiceChanged;

        event EventHandler<int> OnSignalStrengthChanged;

        event EventHandler OnDeviceIdChanged;

        /// <summary>
        /// Both callbacks are optional; the success callback receives the device and a
        /// DeviceConnectedParameter, the same type that OnDeviceConnected carries.
        /// </summary>
        void Connect(Action<IDevice, DeviceConnectedParameter> connectionSucceeded = null, Action<ErrorReport> errorOccured = null);

        void Disconnect(Action<ErrorReport> errorOccurred = null);
    }
}
