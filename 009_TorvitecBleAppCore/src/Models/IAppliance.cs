namespace Torvitec.BleApp.Core.Models
{
    using System;
    using System.Collections.Generic;
    using JetBrains.Annotations;

    /// <summary>
    /// Interface for the appliance.
    /// </summary>
    /// <seealso>
    ///     <cref>System.IEquatable{Torvitec.BleApp.Core.Models.IAppliance}</cref>
    /// </seealso>
    public interface IAppliance :
        IEquatable<IAppliance>
    {
        #region Device

        /// <summary>
        /// Gets the device guid.
        /// </summary>
        /// <value>The device guid.</value>
        Guid DeviceId { get; }

        /// <summary>
        /// Gets or sets the internal guid.
        /// </summary>
        /// <value>The internal guid.</value>
        [PublicAPI]
        Guid? InternalId { get; set; }

        #endregion // Device

        
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        ApplianceName Name { get; }

        /// <summary>
        /// Gets the channels.
        /// </summary>
        /// <value>The channels.</value>
        IList<IChannel> Channels { get; }

        /// <summary>
        /// Gets the timestamp of the last trigger of the proximity property.
        /// </summary>
        [PublicAPI]
        DateTimeOffset? LatestProximityTimestamp { get; set; }

        /// <summary>
        /// Gets or sets the appliance settings.
        /// </summary>
        /// <value>The appliance settings</value>
        IApplianceUserConfiguration UserConfiguration { get; }
    }
}
