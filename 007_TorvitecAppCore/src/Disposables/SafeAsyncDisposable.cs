using System;
using System.Threading;
using System.Threading.Tasks;

namespace Torvitec.App.Core.Disposables
{
    /// <summary>
    /// The asynchronous counterpart of <see cref="SafeDisposable"/>: DisposeAsync() may be invoked
    /// several times, but DisposeAsync(bool) runs only once.
    /// </summary>
    public abstract class SafeAsyncDisposable : IAsyncDisposable
    {
        private int _disposed;

        protected abstract Task DisposeAsync(bool disposing);

        public async ValueTask DisposeAsync()
        {
            if (Interlocked.CompareExchange(ref _disposed, 1, 0) != 0)
            {
                return;
            }

            await DisposeAsync(true).ConfigureAwait(false);
            GC.SuppressFinalize(this);
        }
    }
}
