namespace Torvitec.BleApp.Core.Models
{
    using Torvitec.BleApp.Core;
    using Torvitec.Core;
    using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
    using SAL.BlueConnect.API.Devices.Info;

    /// <summary>
    /// Device that got teached via given methods in the app. Representation of
    /// a device wtih the current user stateInformation.
    /// </summary>
    public class TeachedDevice
    {
        /// <summary>
        /// Gets the BlueConnect device.
        /// </summary>
        public IDevice Device { get; }

        /// <summary>
        /// Gets the device Customer Id.
        /// </summary>
        public CustomerID CustomerID { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TeachedDevice"/> class.
        /// </summary>
        /// <param name="device">The BlueConnect device</param>
        /// <param name="customerID">The device Customer Id</param>
        public TeachedDevice(IDevice device, CustomerID customerID)
        {
            // CustomerID is not checked, so only the device is required.
            Guard.NotNull(device, nameof(device));

            Device = device;
            CustomerID = customerID;
        }
    }
}
