/*
 * Tracks connected Bluetooth devices in an observable read-only list that is updated through the
 * NotifyDeviceFound and NotifyDeviceLost calls; a lost device can be reported either as a device
 * or by its id. ScanForDevices and LockForCommand return IDisposable handles that belong to the
 * caller.
 */
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using Torvitec.Core.Collections.ObjectModel;
using System;
using System.Threading.Tasks;

namespace Torvitec.BleApp.Core.Services
{
    public interface IDeviceScannerService
    {
        ReadOnlyObservableList<IDevice> ConnectedDevices { get; }

        IDevice ConnectedDeviceById(Guid deviceId);

        IDisposable ScanForDevices();

        Task<IDisposable> LockForCommand();

        void NotifyDeviceFound(IDevice device);

        void NotifyDeviceLost(IDevice device);

        void NotifyDeviceLost(Guid deviceId);
    }
}
