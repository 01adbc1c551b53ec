/*
 * A device that holds another device in Device and also observes Bluetooth service callbacks.
 */
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking
{
    public interface IDeviceOwner : IBluetoothServiceObserver, IDevice
    {
        IDevice Device { get; }
    }
}
