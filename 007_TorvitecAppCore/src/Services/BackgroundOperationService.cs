/*
 * Runs every registered background operator one after another whenever the app reports launching
 * or activation from memory or disk. Operators join through RegisterOperator and leave by
 * disposing the returned registration, and both sides lock the operator list itself. A run copies
 * the list, holds the async lock for its whole duration and opens a platform background task whose
 * token stops the remaining operators. A trigger that arrives while a run holds the lock is
 * skipped, not queued.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torvitec.App.Core.Collections;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Threading;
using Torvitec.Core;
using Torvitec.Core.Threading;
using Torvitec.Core.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross.Core;
using MvvmCross.WeakSubscription;

namespace Torvitec.App.Core.Services
{
    /// <inheritdoc />
    public class BackgroundOperationService : IBackgroundOperationService, IDisposable
    {
        private readonly IPlatformTaskFactory _platformTaskFactory;
        private readonly ILogger _logger;
        /// <summary>
        /// Kept so Dispose can end the lifetime subscription, then set to null so a second Dispose
        /// does nothing.
        /// </summary>
        private IDisposable _lifetimeChangedSubscription;

        /// <summary>
        /// Held for a whole run; its Taken state is what makes a new trigger skip instead of
        /// waiting.
        /// </summary>
        private readonly AsyncLock _lock = new AsyncLock();
        /// <summary>
        /// Guarded by locking the list itself, both here and in the registration's Dispose.
        /// </summary>
        private readonly List<IBackgroundExecutable> _operators = new List<IBackgroundExecutable>();

        public BackgroundOperationService(IMvxLifetime lifetimeReporter, IPlatformTaskFactory platformTaskFactory, ILogger logger)
        {
            Guard.NotNull(lifetimeReporter, nameof(lifetimeReporter));
            Guard.NotNull(platformTaskFactory, nameof(platformTaskFactory));
            Guard.NotNull(logger, nameof(logger));

            _platformTaskFactory = platformTaskFactory;
            _lifetimeChangedSubscription = lifetimeReporter.WeakSubscribe<IMvxLifetime, MvxLifetimeEventArgs>(nameof(IMvxLifetime.LifetimeChanged), OnLifetimeChanged);
            _logger = logger;
        }

        /// <inheritdoc />
        public IDisposable RegisterOperator(IBackgroundExecutable backgroundOperator)
        {
            lock (_operators)
            {
                // Contains compares with Equals, so registering the same operator twice throws
                // instead of running it twice per trigger.
                if (_operators.Contains(backgroundOperator))
                {
                    throw new DuplicateEntryException("The given background operator has already been registered");
                }

                _operators.Add(backgroundOperator);
                return new BackgroundExecutableRegistration(this, backgroundOperator);
            }
        }

        private void OnLifetimeChanged(object sender, MvxLifetimeEventArgs args)
        {
            // Other lifetime events start no run.
            if (args.LifetimeEvent == MvxLifetimeEvent.ActivatedFromDisk || args.LifetimeEvent == MvxLifetimeEvent.ActivatedFromMemory || args.LifetimeEvent == MvxLifetimeEvent.Launching)
            {
                TryPerformBackgroundOperations();
            }
        }

        private void TryPerformBackgroundOperations()
        {
            if (_lock.Taken)
            {
                _logger.LogTrace("Skipped dispatching background operations because previous process is still running");
                return;
            }

            // Not awaited; failures of the run go to InterceptFailures instead of the lifetime
            // event handler.
            PerformBackgroundOperations().InterceptFailures();
        }

        private async Task PerformBackgroundOperations()
        {
            IBackgroundExecutable[] operators;
            lock (_operators)
            {
                // Snapshot taken under the list lock, so operators can register or unregister
                // during a run without changing this pass.
                operators = _operators.ToArray();
            }

            var totalCount = operators.Length;
            // With nothing registered it returns before taking the async lock or starting a
            // platform task.
            if (totalCount == 0)
            {
                _logger.LogTrace("Dispatching no background operations because none has been registered");
                return;
            }

            using (await _lock.LockAsync().ConfigureAwait(false))
            using (var task = _platformTaskFactory.StartNewBackgroundTask())
            {
                var cancellationToken = task.CancellationToken;
                for (var i = 0; i < totalCount; i++)
                {
                    var operation = operators[i];
                    // Checked before each operator, so one already started must watch the token
                    // itself; only the rest are skipped.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        // The index is zero-based: with three operators and cancellation before
                        // the second, this logs 1/3.
                        _logger.LogTrace("Cancelling execution of background operations at {0}/{1}", i, totalCount);
                        return;
                    }

                    try
                    {
                        _logger.LogTrace("Dispatching background operation {0}/{1}…", i, totalCount);
                        await operation.ExecuteInBackgroundAsync(cancellationToken).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        // A failing operator is logged and the loop moves on to the next one.
                        NotifyBackgroundOperationFailed(operation, i, totalCount, ex);
                    }
                }
            }

            _logger.LogTrace("Finished dispatching {0} background operations", totalCount);
        }

        private void NotifyBackgroundOperationFailed(IBackgroundExecutable operation, int index, int totalCount, Exception ex)
        {
            _logger.LogError("Failed to dispatch background operation {0}/{1} of type {2}: {3}", index, totalCount, operation.GetType().FullName, ex.FullMessage());
        }

        public void Dispose()
        {
            // Only the lifetime subscription ends; registered operators stay in the list.
            _lifetimeChangedSubscription?.Dispose();
            _lifetimeChangedSubscription = null;
        }

        private class BackgroundExecutableRegistration : IDisposable
        {
            private BackgroundOperationService _service;
            private IBackgroundExecutable _operation;

            public BackgroundExecutableRegistration(BackgroundOperationService service, IBackgroundExecutable operation)
            {
                _service = service;
                _operation = operation;
            }

            public void Dispose()
            {
                // A second Dispose finds the fields cleared and returns, so the operator is
                // removed at most once.
                if (_service == null)
                {
                    return;
                }

                lock (_service._operators)
                {
                    if (_operation != null)
                    {
                        _service._operators.Remove(_operation);
                    }
                }

                _service = null;
                _operation = null;
            }
        }
    }
}
