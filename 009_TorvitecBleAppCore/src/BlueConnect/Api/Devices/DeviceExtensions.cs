/*
 * Turns an empty device into an InvalidDeviceConnectionException carrying the not-in-range
 * message, so callers can validate a device in one call before using its id.
 */
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.Exceptions;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.BlueConnect.Api.Devices
{
    public static class DeviceExtensions
    {
        public static void EnsureNotEmpty(this IDevice device)
        {
            if (device.IsEmpty())
            {
                throw new InvalidDeviceConnectionException(Strings.DevicesettingErrorNotinrange);
            }
        }
    }
}
