/*
 * A simulated device that acts as a device, a service observer and a Bluetooth service at once;
 * its callback outcome and teached state can be set.
 */
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Configuration;

using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking
{
    public interface IMockDevice : IDevice, IBluetoothServiceObserver, IBluetoothService
    {
        CallbackBehaviour Behaviour { get; set; }
        bool IsTeached { get; set; }
    }
}
