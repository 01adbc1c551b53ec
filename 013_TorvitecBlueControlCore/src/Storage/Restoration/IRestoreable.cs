/*
 * Creates restore points and asynchronously restores one, returning a bool outcome.
 */
using System.Threading.Tasks;

namespace Torvitec.BlueControl.Core.Storage.Restoration
{
    public interface IRestoreable
    {
        IRestorePoint CreateRestorePoint();
        Task<bool> RestoreAsync(IRestorePoint restorePoint);
    }
}
