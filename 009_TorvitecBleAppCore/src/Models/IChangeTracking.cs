/*
 * A settable flag that marks whether an object has changed.
 */
namespace Torvitec.BleApp.Core.Models
{
    public interface IChangeTracking
    {
        bool Changed { get; set; }
    }
}
