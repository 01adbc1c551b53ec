/*
 * Base for platform app-state services: subclasses supply the foreground, active and Play-service
 * flags, and this class adds a wait that completes once the app is in the foreground.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Torvitec.App.Core.Services
{
    public abstract class BaseAppStateInfoService : IAppStateInfoService
    {
        public abstract bool IsRunningInForeground { get; }

        public abstract bool IsApplicationStateActive { get; }

        public abstract bool IsPlayServiceAvailable { get; }

        public async Task EnsureAppIsInForeground(CancellationToken cancellationToken = default(CancellationToken))
        {
            if (IsRunningInForeground)
            {
                return;
            }

            // Polls once per second, then waits 300 ms more; if the app returns 2.5 s in, the call
            // ends after about 3.3 s.
            await WaitForRunningInForeground(cancellationToken).ConfigureAwait(false);
        }

        private async Task WaitForRunningInForeground(CancellationToken cancellationToken)
        {
            // Cancellation is swallowed, so callers get a normal return and cannot tell whether
            // the foreground was reached.
            try
            {
                while (!IsRunningInForeground)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1), cancellationToken).ConfigureAwait(false);
                }
                // Dirty, but we need to wait a bit for the app to recover from background.
                await Task.Delay(TimeSpan.FromMilliseconds(300), cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Builds a new empty list on each read unless overridden.
        /// </summary>
        public virtual List<string> OpenFiles => new List<string>();
    }
}
