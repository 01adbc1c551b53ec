using BC.TelnoTrae.Phone.Versions;
using BC.HermesPipeline.Phone.Devices;
using BC.HermesPipeline.Phone.Devices.BTDevice.Device;
using BC.HermesPipeline.Phone.Exceptions;
using BC.HermesPipeline.Phone.Utils;
using BC_2.LoxoneProtocol.API.Devices.Config;
using PortableCrypto.Serialize;
using SAL.BlueConnect.API.Keys;
using System;
using UTIL.StateReportHandling;
using UTIL.StateReportHandling.Interfaces;


namespace SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces
{
    /// <summary>
    /// A device is also the observer of its own Bluetooth service.
    /// </summary>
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
        /// Both callbacks are optional.
        /// </summary>
        void Connect(Action<IDevice, DeviceConnectedParameter> connectionSucceeded = null, Action<ErrorReport> errorOccured = null);

        void Disconnect(Action<ErrorReport> errorOccurred = null);
    }
}
