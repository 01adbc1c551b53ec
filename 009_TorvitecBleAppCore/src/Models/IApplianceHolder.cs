/*
 * Exposes one read-only appliance for any type that carries an appliance.
 */
namespace Torvitec.BleApp.Core.Models
{
    using Torvitec.App.Core.Interfaces;

    public interface IApplianceHolder
    {
        IAppliance Appliance { get; }
    }
}
