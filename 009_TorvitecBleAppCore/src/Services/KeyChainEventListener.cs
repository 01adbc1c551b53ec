/*
 * Turns the key chain's two events into one awaitable answer. The constructor subscribes to the
 * key-created and error events. Whichever fires first completes the shared task source, and later
 * events are ignored by TrySetResult. WaitForResponse awaits that task and cancels it if its token
 * fires first. Dispose removes both handlers.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Torvitec.Core;
using SAL.BlueConnect.API.Keys;

namespace Torvitec.BleApp.Core.Services
{
    /// <summary>
    /// Waits for the key chain's answer to a request sent after it was created: the created keys
    /// (<see cref="KeyStateChangedEventArgs"/>) or the error (<see cref="KeyChainErrorEventArgs"/>).
    /// </summary>
    public sealed class KeyChainEventListener : IDisposable
    {
        private readonly IKeyChain _keyChain;
        /// <summary>
        /// RunContinuationsAsynchronously keeps the awaiting code from running inline on the thread
        /// that raises the key chain event.
        /// </summary>
        private readonly TaskCompletionSource<EventArgs> _response = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public KeyChainEventListener(IKeyChain keyChain)
        {
            Guard.NotNull(keyChain, nameof(keyChain));
            _keyChain = keyChain;
            _keyChain.OnKeyCreated += OnKeyCreated;
            _keyChain.OnErrorOccured += OnErrorOccured;
        }

        public async Task<EventArgs> WaitForResponse(CancellationToken cancellationToken)
        {
            // The registration is disposed once the await ends, so a later cancel no longer
            // touches the task.
            using (cancellationToken.Register(() => _response.TrySetCanceled(cancellationToken)))
            {
                return await _response.Task.ConfigureAwait(false);
            }
        }

        private void OnKeyCreated(object sender, KeyStateChangedEventArgs e) => _response.TrySetResult(e);

        private void OnErrorOccured(object sender, KeyChainErrorEventArgs e) => _response.TrySetResult(e);

        public void Dispose()
        {
            _keyChain.OnKeyCreated -= OnKeyCreated;
            _keyChain.OnErrorOccured -= OnErrorOccured;
        }
    }
}
