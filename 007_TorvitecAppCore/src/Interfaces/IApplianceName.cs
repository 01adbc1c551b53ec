/*
 * Appliance name whose text is exposed only through ToString.
 */
namespace Torvitec.App.Core.Interfaces
{
    public interface IApplianceName
    {
        string ToString();
    }
}
