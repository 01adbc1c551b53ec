using System;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;

namespace Torvitec.BleApp.Core.Exceptions
{
    /// <summary>
    /// Teaching a device failed; carries the device when one was found, so the user can be told
    /// how to activate it.
    /// </summary>
    public class DeviceTeachingFailedException : Exception
    {
        public DeviceTeachingFailedException(string message, IDevice device = null, Exception innerException = null)
            : base(message, innerException)
        {
            Device = device;
        }

        public IDevice Device { get; }
    }
}
