using Torvitec.App.Core.BlueConnect.Api.Devices;

namespace Torvitec.BlueControl.Core.Device
{
    /// <summary>
    ///   Extension methods for <see cref="IAsyncDevice" />.
    /// </summary>
    public static class AsyncDeviceExtensions
    {
        /// <summary>
        /// Combines the product and engine of the device; both are read again on every call.
        /// </summary>
        public static DeviceIdentifier GetDeviceIdentifier(this IAsyncDevice device)
        {
            return new DeviceIdentifier(device.GetControl(), device.GetEngine());
        }

        /// <summary>
        /// Gets the control for the device.
        /// </summary>
        /// <param name="device">The device.</param>
        public static Control GetControl(this IAsyncDevice device)
        {
            return new Control(device.Product);
        }

        /// <summary>
        /// Gets the engine of the device.
        /// </summary>
        /// <param name="device">The device.</param>
        public static Engine GetEngine(this IAsyncDevice device)
        {
            return new Engine(device.GetDeviceEngine());
        }
    }
}
