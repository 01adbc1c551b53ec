namespace Torvitec.BleApp.Core.Services
{
    using SAL.BlueConnect.API.Devices;
    using SAL.BlueConnect.API.Devices.Info;

    using Torvitec.App.Core.Interfaces;
    using Torvitec.BleApp.Core.Models.Settings.Devices;

    public interface IChannelDefaultsService
    {
        /// <summary>
        /// Follows the Try pattern: it returns false when the product has no defaults for the
        /// action, and the out value must then be ignored.
        /// </summary>
        bool TryGetDefaultsFor(Product product, DeviceAction deviceAction, out ChannelDefaults channelDefaults);

        /// <summary>
        /// Check on int configuration repository if the <see cref="IChannel"/> is
        /// allowed to be evaluated for <see cref="IApplianceNotificationService"/>.
        /// </summary>
        /// <param name="product">The <see cref="Product"/> of the device.</param>
        /// <param name="channel">The <see cref="IChannel"/> to check.</param>
        bool IsAvailableForNotifications(Product product, IChannel channel);
    }
}
