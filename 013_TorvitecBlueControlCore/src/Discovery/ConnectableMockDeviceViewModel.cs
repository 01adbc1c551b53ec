/*
 * Lists a simulated device, taking its title from the mock configuration instead of a serial
 * number.
 */
using Torvitec.App.Core.Models;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;

namespace Torvitec.BlueControl.Core.Discovery
{
    public class ConnectableMockDeviceViewModel: DeviceInRangeViewModel
    {
        public ConnectableMockDeviceViewModel(IDevice device, ITitled mockConfiguration) : base(device, mockConfiguration.Title)
        {

        }
    }
}
