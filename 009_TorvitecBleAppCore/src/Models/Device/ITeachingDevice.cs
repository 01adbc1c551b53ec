namespace Torvitec.BleApp.Core.Models.Device
{
    using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
    using SAL.BlueConnect.API.Devices.Info;

    /// <summary>
    /// Result of teaching a device: the found Bluetooth device and its customer ID.
    /// </summary>
    public interface ITeachingDevice
    {
        /// <summary>
        /// Gets <see cref="IDevice" />.
        /// </summary>
        IDevice Device { get; }

        /// <summary>
        /// Gets <see cref="CustomerID" />.
        /// </summary>
        CustomerID CustomerID { get; }
    }
}
