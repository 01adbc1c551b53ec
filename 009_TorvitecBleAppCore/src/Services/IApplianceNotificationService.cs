namespace Torvitec.BleApp.Core.Services
{
    using Torvitec.App.Core.Interfaces;
    using System;
    using System.Threading.Tasks;
    using Torvitec.BleApp.Core.Models;
    using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;

    /// <summary>
    /// Service for handling the local notifications of appliances.
    /// </summary>
    public interface IApplianceNotificationService : INotificationService
    {
        /// <summary>
        /// Creates a notification for the given appliance.
        /// </summary>
        /// <param name="appliance">The appliance.</param>
        /// <param name="device">The device.</param>
        Task CreateNotificationForAppliance(IAppliance appliance, IDevice device);

        /// <summary>
        /// Closes the notification of the given appliance.
        /// </summary>
        /// <param name="appliance">The appliance.</param>
        Task CloseNotificationForAppliance(IAppliance appliance);

        /// <summary>
        /// Closes the notification of the appliance with the given id.
        /// </summary>
        /// <param name="applianceId">The ID of the appliance.</param>
        Task CloseNotificationForAppliance(Guid applianceId);

        /// <summary>
        /// Closes all notifications.
        /// </summary>
        Task CloseAllNotifications();
    }
}
