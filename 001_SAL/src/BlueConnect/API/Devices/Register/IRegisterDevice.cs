/*
 * A device in the registration process, which brings together the device, its registration key,
 * the data read from the scanned code, a registration id and the customer id.
 */
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.API.Devices.Info;
using System;

namespace SAL.BlueConnect.API.Devices.Register
{
    /// <summary>
    /// Interface for a device by register process
    /// </summary>
    public interface IRegisterDevice
    {
        IDevice Device { get; }
        string RegistrationKey { get; }
        IRegisterDeviceData RegisterDeviceData { get; }
        Guid RegisterDeviceId { get; }
        CustomerID CustomerID { get; }
    }
}
