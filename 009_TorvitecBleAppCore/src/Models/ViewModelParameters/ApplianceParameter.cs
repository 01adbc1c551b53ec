/*
 * Wraps an IAppliance as a navigation argument; Guard rejects null, and ChannelParameter builds on
 * it.
 */
using Torvitec.App.Core.Interfaces;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Models.ViewModelParameters
{
    /// <summary>
    /// Parameter structure for passing navigation arguments
    /// </summary>
    public class ApplianceParameter
    {
        public IAppliance Appliance { get; }

        public ApplianceParameter(IAppliance appliance)
        {
            Guard.NotNull(appliance, nameof(appliance));
            this.Appliance = appliance;
        }
    }
}
