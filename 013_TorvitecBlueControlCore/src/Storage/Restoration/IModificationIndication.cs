/*
 * Reports through a read-only flag whether an object has been modified.
 */
namespace Torvitec.BlueControl.Core.Storage.Restoration
{
    public interface IModificationIndication
    {
        bool IsModified { get; }
    }
}
