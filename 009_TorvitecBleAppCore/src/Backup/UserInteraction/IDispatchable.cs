/*
 * Something that can be run asynchronously and reports a boolean result when it finishes.
 */
using System.Threading.Tasks;

namespace Torvitec.BleApp.Core.Backup.UserInteraction
{
    public interface IDispatchable
    {
        Task<bool> Dispatch();
    }
}
