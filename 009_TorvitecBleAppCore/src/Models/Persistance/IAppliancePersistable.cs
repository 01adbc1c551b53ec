/*
 * Stored form of an appliance with an editable name and position, turned back into an appliance
 * through ToInstance.
 */
namespace Torvitec.BleApp.Core.Models.Persistance
{
    using Torvitec.App.Core.Interfaces;

    public interface IAppliancePersistable
    {
        IAppliance ToInstance();

        string Name { get; set; }

        int Position { get; set; }
    }
}
