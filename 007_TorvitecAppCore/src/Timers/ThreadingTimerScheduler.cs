/*
 * Runs each scheduled callback once on a System.Threading.Timer after a positive delay. Each
 * schedule gets its own token source, returned in a ScheduleToken and also cancelled by the
 * caller's token; cancelling disposes the timer and drops it from the list.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Torvitec.App.Core.Extensions;
using Torvitec.App.Core.Threading;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;

namespace Torvitec.App.Core.Timers
{
    public class ThreadingTimerScheduler : IScheduler
    {
        /// <summary>
        /// Keeps live timers referenced until they fire or are cancelled; guarded by locking the
        /// collection.
        /// </summary>
        private readonly ICollection<TimerRef<Action>> _timers = new List<TimerRef<Action>>();

        public ScheduleToken Schedule(Action<CancellationToken> invocation, TimeSpan delay, CancellationToken cancellationToken = default(CancellationToken))
        {
            Guard.NotNull(invocation, nameof(invocation));
            // Zero or negative delays throw ArgumentException.
            Guard.That<ArgumentException>(delay > TimeSpan.Zero, "You have to pass a positive, non-zero timespan", nameof(delay));

            var source = new CancellationTokenSource();
            // The token is cancelled by ScheduleToken.Cancel or by the caller's token, whichever
            // comes first. The caller's token lets go of it once the callback has run or the
            // timer is cancelled.
            var callerRegistration = cancellationToken.Register(source.Cancel);
            // From here on the linked token, not the caller's, is what the callback receives and
            // what cancellation watches.
            cancellationToken = source.Token;

            lock (_timers)
            {
                var boundCallback = invocation.Bind(cancellationToken);
                // An infinite period makes the timer fire once, so a 2 s delay fires once at 2 s;
                // the wrapper releases the caller registration even if the callback throws.
                var timer = new TimerRef<Action>(OnTimerFinished, () => { try { boundCallback(); } finally { callerRegistration.Dispose(); } }, delay, Timeout.InfiniteTimeSpan);

                // Cancelling after the timer fired deletes it again, which does nothing: disposing
                // twice and removing an absent item both have no effect.
                cancellationToken.Register(state => { callerRegistration.Dispose(); OnTimerShouldBeCancelled(state); }, timer);
                _timers.Add(timer);
            }

            return new ScheduleToken(source);
        }

        public ScheduleToken Schedule(Func<CancellationToken, Task> asyncInvocation, TimeSpan delay, CancellationToken cancellationToken = default(CancellationToken))
        {
            Guard.NotNull(asyncInvocation, nameof(asyncInvocation));

            // The returned task is not awaited; its failures are handed to InterceptFailures.
            return Schedule(ct => { asyncInvocation(ct).InterceptFailures(); }, delay, cancellationToken);
        }

        private void OnTimerFinished(TimerRef<Action> timer, Action callback)
        {
            // Removed before the callback runs, so a fired timer leaves the list even if the
            // callback throws.
            DeleteTimer(timer);
            callback();
        }

        private void OnTimerShouldBeCancelled(object state)
        {
            var timer = (TimerRef<Action>)state;
            DeleteTimer(timer);
        }

        private void DeleteTimer(TimerRef<Action> timer)
        {
            timer.Dispose();
            lock (_timers)
            {
                _timers.Remove(timer);
            }
        }

        private class TimerRef<TState> : IDisposable
        {
            private Action<TimerRef<TState>, TState> _callback;
            private Timer _timer;

            public TimerRef(Action<TimerRef<TState>, TState> callback, TState state, TimeSpan dueTime, TimeSpan period)
            {
                _callback = callback;
                _timer = new Timer(OnTimerFired, state, dueTime, period);
            }

            private void OnTimerFired(object state)
            {
                _callback?.Invoke(this, (TState)state);
            }

            public void Dispose()
            {
                // Cleared first, so a firing that reads the callback after this point does
                // nothing.
                _callback = null;

                _timer?.Dispose();
                _timer = null;
            }
        }
    }
}
