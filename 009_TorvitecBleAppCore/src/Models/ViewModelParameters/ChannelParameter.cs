/*
 * Navigation argument carrying an appliance, one of its channels, and whether the next view may
 * change the channel's activation. Both appliance and channel are checked for null, the appliance
 * by the base constructor.
 */
using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Core.Models;
using Torvitec.Core;
using Plugin.InAppBilling;

namespace Torvitec.BleApp.Core.Models.ViewModelParameters
{
    /// <summary>
    /// Parameter structure for passing navigation arguments
    /// </summary>
    public class ChannelParameter : ApplianceParameter
    {
        public IChannel Channel { get; }
        public bool CanChangeChannelActivation{get;}

        /// <summary>
        /// C# overload resolution prefers this constructor for two-argument calls, because it needs
        /// no omitted optional parameter.
        /// </summary>
        public ChannelParameter(IAppliance appliance, IChannel channel) : base(appliance)
        {
            Guard.NotNull(channel, nameof(channel));
            this.Channel = channel;
            this.CanChangeChannelActivation = true;
        }

        /// <summary>
        /// Reached only when the third argument is passed, since two-argument calls bind to the
        /// constructor above.
        /// </summary>
        public ChannelParameter(IAppliance appliance, IChannel channel, bool canChangeChannelActivation = true) : base(appliance)
        {
            Guard.NotNull(channel, nameof(channel));
            this.Channel = channel;
            this.CanChangeChannelActivation = canChangeChannelActivation;
        }
    }
}
