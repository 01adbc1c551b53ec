using System;
using Torvitec.App.Core.Interfaces;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Events
{
    /// <summary>
    ///     An event which is fired whenever an appliance has been updated.
    /// </summary>
    public class ApplianceUpdatedEventArgs : EventArgs
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ApplianceUpdatedEventArgs" /> class.
        /// </summary>
        /// <param name="appliance">An appliance instance.</param>
        /// <param name="channelsChanged">True if <paramref name="appliance" /> has changed channels.</param>
        public ApplianceUpdatedEventArgs(IAppliance appliance, bool channelsChanged = false)
        {
            // A constructed instance always has an Appliance. ChannelsChanged is false unless the
            // caller passes true.
            Guard.NotNull(appliance, nameof(appliance));

            Appliance = appliance;
            ChannelsChanged = channelsChanged;
        }

        /// <summary>
        ///     An appliance instance.
        /// </summary>
        public IAppliance Appliance { get; }

        /// <summary>
        ///     Whether the <see cref="Appliance" /> has changed channels.
        /// </summary>
        public bool ChannelsChanged { get; }
    }
}
