/*
 * A platform task that never requests cancellation and reports unlimited time; its only job is
 * telling its factory when it is disposed.
 */
using System;
using System.Threading;
using Torvitec.Core;

namespace Torvitec.App.Core.Threading
{
    internal class ObservablePlatformTask : IPlatformTask
    {
        private ObservablePlatformTaskFactory _factory;

        /// <inheritdoc />
        public CancellationToken CancellationToken => CancellationToken.None;

        /// <inheritdoc />
        public TimeSpan TimeRemaining => TimeSpan.MaxValue;

        public ObservablePlatformTask(ObservablePlatformTaskFactory factory)
        {
            _factory = factory;
        }

        /// <summary>
        /// Only the first Dispose notifies the factory, because the field is cleared afterwards.
        /// </summary>
        public void Dispose()
        {
            _factory?.NotifyDisposed(this);
            _factory = null;
        }
    }
}
