/*
 * Work that runs asynchronously in the background and takes a cancellation token, which defaults
 * to none.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Torvitec.App.Core.Services
{
    public interface IBackgroundExecutable
    {
        Task ExecuteInBackgroundAsync(CancellationToken cancellationToken = default(CancellationToken));
    }
}
