/*
 * Two result types for teaching a device under a customer ID, one for success and one for failure.
 * Both carry the same data, so callers tell the outcome apart by the runtime type.
 */
namespace Torvitec.BleApp.Core.Models.Device
{
    using Torvitec.Core;

    using SAL.BlueConnect.API.Devices;
    using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
    using SAL.BlueConnect.API.Devices.Info;

    public class TeachedDevice : ITeachingDevice
    {
        #region Ctor

        public TeachedDevice(IDevice device, CustomerID customerID)
        {
            // Only the device is checked; the customer ID is stored exactly as passed.
            Guard.NotNull(device, nameof(device));

            this.Device = device;
            CustomerID = customerID;
        }

        #endregion

        #region Properties

        public IDevice Device { get; }

        public CustomerID CustomerID { get; }

        #endregion
    }

    public class TeachingFailedDevice : ITeachingDevice
    {
        #region Ctor

        public TeachingFailedDevice(IDevice device, CustomerID customerID)
        {
            Guard.NotNull(device, nameof(device));

            this.Device = device;
            CustomerID = customerID;
        }

        #endregion

        #region Properties

        public IDevice Device { get; }

        public CustomerID CustomerID { get; }

        #endregion
    }
}
