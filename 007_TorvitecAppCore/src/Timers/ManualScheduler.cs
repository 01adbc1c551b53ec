/*
 * Holds scheduled callbacks in a list and never runs them on its own; a caller drives execution
 * through ExecuteNextScheduledInvocationAsync or ExecuteScheduledInvocationsAsync. Those methods
 * take the pending entry with the smallest delay, remove it and run it, so the delay only sets the
 * order and no real time passes. Each Schedule call returns a ScheduleToken that owns a new
 * CancellationTokenSource linked with the caller's token. Cancelled entries are dropped the next
 * time the list is searched. Schedule and the search both lock the shared list, so adding and
 * choosing an entry cannot interleave.
 */
using System;
using System.Threading.Tasks;
using Torvitec.Core;
using System.Collections.Generic;
using System.Linq;
using Torvitec.App.Core.Threading;

namespace Torvitec.App.Core.Timers
{
    public class ManualScheduler : IScheduler
    {
        /// <summary>
        /// Pending entries in the order they were added; the code locks on this list itself.
        /// </summary>
        private readonly List<ScheduledInvocation> _invocations = new List<ScheduledInvocation>();
        /// <summary>
        /// Pairs a callback with its delay and the combined token fixed when it was scheduled.
        /// </summary>
        private class ScheduledInvocation
        {
            public Func<System.Threading.CancellationToken, System.Threading.Tasks.Task> Invocation { get; }
            public TimeSpan Delay { get; }
            public System.Threading.CancellationToken CancellationToken { get; }

            public ScheduledInvocation(
                Func<System.Threading.CancellationToken, System.Threading.Tasks.Task> invocation,
                TimeSpan delay,
                System.Threading.CancellationToken cancellationToken)
            {
                Invocation = invocation;
                Delay = delay;
                CancellationToken = cancellationToken;
            }

            public System.Threading.Tasks.Task Invoke(
                System.Threading.CancellationToken cancellationToken = default)
            {
                // The token from scheduling is joined with the token of the run, so cancelling
                // either reaches the callback.
                cancellationToken = this.CancellationToken.LinkWith(cancellationToken);
                return this.Invocation(cancellationToken);
            }
        }

        public ScheduleToken Schedule(
            Action<System.Threading.CancellationToken> invocation,
            TimeSpan delay,
            System.Threading.CancellationToken cancellationToken = default)
        {
            Guard.NotNull(invocation, nameof(invocation));

            // Wraps the synchronous action as a task so both overloads share one path; the lambda
            // is not async, so an exception from the action is thrown directly out of the execute
            // call rather than returned as a faulted task.
            return this.Schedule(ct =>
            {
                invocation.Invoke(ct);

                return Task.CompletedTask;
            }, delay, cancellationToken);
        }

        public ScheduleToken Schedule(
            Func<System.Threading.CancellationToken, System.Threading.Tasks.Task> asyncInvocation,
            TimeSpan delay,
            System.Threading.CancellationToken cancellationToken = default)
        {
            Guard.NotNull(asyncInvocation, nameof(asyncInvocation));
            // Zero and negative delays are rejected before anything is stored.
            Guard.That<ArgumentException>(delay > TimeSpan.Zero, "You have to pass a positive, non-zero timespan", nameof(delay));

            // This source belongs to the returned token; cancelling it makes the next search drop
            // the entry.
            var cts = new System.Threading.CancellationTokenSource();
            cancellationToken = cts.Token.LinkWith(cancellationToken);

            var invocation = new ScheduledInvocation(asyncInvocation, delay, cancellationToken);

            lock (_invocations)
            {
                _invocations.Add(invocation);
            }

            return new ScheduleToken(cts);
        }

        public async System.Threading.Tasks.Task ExecuteScheduledInvocationsAsync(
            System.Threading.CancellationToken cancellationToken = default)
        {
            // Each pass removes at least the chosen entry, so the loop ends once the list is
            // empty. Entries that a running callback schedules are also run before this returns.
            while (this._invocations.Any() && !cancellationToken.IsCancellationRequested)
            {
                await this.ExecuteNextScheduledInvocationAsync(cancellationToken).ConfigureAwait(true);
            }
        }

        public System.Threading.Tasks.Task ExecuteNextScheduledInvocationAsync(
            System.Threading.CancellationToken cancellationToken = default)
        {
            var invocation = this.FindNextScheduledInvocation(cancellationToken);

            if (invocation is null)
            {
                return Task.CompletedTask;
            }

            // The caller's token is linked with the entry's own token inside Invoke.
            return invocation.Invoke(cancellationToken);
        }

        /// <summary>
        /// Scans every entry under the lock and deletes cancelled ones in place. Among the rest it
        /// picks the smallest delay and removes it before returning. With delays 5s, 2s and 2s it
        /// picks the 2s entry at index 1. A cancelled caller token throws
        /// OperationCanceledException in the middle of the scan. Returns null when nothing is
        /// pending.
        /// </summary>
        private ScheduledInvocation? FindNextScheduledInvocation(System.Threading.CancellationToken cancellationToken = default)
        {
            ScheduledInvocation? scheduledInvocation = null;
            lock (_invocations)
            {
                var index = 0;
                for (var i = 0; i < _invocations.Count; i++)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    if (_invocations[i].CancellationToken.IsCancellationRequested)
                    {
                        this._invocations.RemoveAt(i);
                        // Stepping back keeps i on the element that moved into the freed slot, so
                        // no entry is skipped.
                        i--;

                        continue;
                    }

                    // The strict comparison keeps the earliest-added entry when delays tie, so
                    // equal delays run first in, first out.
                    if (scheduledInvocation is null || scheduledInvocation.Delay > _invocations[i].Delay)
                    {
                        scheduledInvocation = _invocations[i];
                        index = i;
                    }
                }

                if (scheduledInvocation != null)
                {
                    // The index stays valid because any cancelled entry removed later in the scan
                    // sits after it.
                    this._invocations.RemoveAt(index);
                }
            }
            return scheduledInvocation;
        }


    }
}
