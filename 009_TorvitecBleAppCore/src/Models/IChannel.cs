namespace Torvitec.BleApp.Core.Models
{
    using System;
    using Torvitec.BleApp.Core.Models.Settings.Devices;
    using SAL.BlueConnect.API.Devices;

    /// <summary>
    /// Interface for a channel of an appliance.
    /// </summary>
    public interface IChannel
    {
        /// <summary>
        /// Gets the channel id.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Gets the id of the device the channel belongs to.
        /// </summary>
        Guid DeviceId { get; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        ChannelName Name { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the channel is enabled.
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Gets the device action of the channel.
        /// </summary>
        DeviceAction Action { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the automatic command is enabled.
        /// </summary>
        bool IsAutomaticCommandEnabled { get; set; }

        /// <summary>
        /// Gets or sets the category.
        /// </summary>
        ChannelCategory Category { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the channel has changed.
        /// </summary>
        bool Changed { get; set; }

        /// <summary>
        /// Gets or sets the priority.
        /// </summary>
        int Priority { get; set; }
    }
}
