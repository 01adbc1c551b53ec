using System;
using System.Threading;
using System.Threading.Tasks;
using Torvitec.App.Core.Calendar;
using Torvitec.Core;

namespace Torvitec.App.Core.Timers
{
    /// <summary>
    /// Extension methods for the <see cref="IScheduler"/> interface.
    /// </summary>
    public static class SchedulerExtensions
    {
        /// <summary>
        /// Schedules a callback that is invoked after a given delay.
        /// </summary>
        /// <param name="scheduler">The scheduler responsible for managing the task.</param>
        /// <param name="invocation">The method that is invoked once the delay has passed by.</param>
        /// <param name="delay">The timespan that has to pass until the callback is invoked.</param>
        /// <param name="cancellationToken">An optional cancellation token to cancel the task from outside.</param>
        /// <returns>A <see cref="ScheduleToken"/> that allows the task to be canceled.</returns>
        public static ScheduleToken Schedule(this IScheduler scheduler, Action invocation, TimeSpan delay, CancellationToken cancellationToken = default(CancellationToken))
        {
            Guard.NotNull(scheduler, nameof(scheduler));
            Guard.NotNull(invocation, nameof(invocation));

            // Wraps the parameterless action to fit the overload taking Action<CancellationToken>.
            // The token the scheduler passes is dropped, so a running callback can't see
            // cancellation.
            return scheduler.Schedule(_ => { invocation(); }, delay, cancellationToken);
        }

        /// <summary>
        /// Schedules a callback that is invoked at a given timestamp.
        /// </summary>
        /// <param name="scheduler">The scheduler responsible for managing the task.</param>
        /// <param name="invocation">The method that is invoked once the delay has passed by.</param>
        /// <param name="timestamp">The timestamp at which the callback is fired.</param>
        /// <param name="cancellationToken">An optional cancellation token to cancel the task from outside.</param>
        /// <returns>A <see cref="ScheduleToken"/> that allows the task to be canceled.</returns>
        public static ScheduleToken Schedule(this IScheduler scheduler, Action invocation, DateTimeOffset timestamp, CancellationToken cancellationToken = default(CancellationToken))
        {
            Guard.NotNull(scheduler, nameof(scheduler));
            Guard.NotNull(invocation, nameof(invocation));

            // Goes through the Action<CancellationToken> timestamp overload, which turns the
            // timestamp into a delay.
            return scheduler.Schedule(_ => invocation(), timestamp, cancellationToken);
        }

        /// <summary>
        /// Schedules a callback that is invoked at a given timestamp.
        /// </summary>
        /// <param name="scheduler">The scheduler responsible for managing the task.</param>
        /// <param name="invocation">The method that is invoked once the delay has passed by.</param>
        /// <param name="timestamp">The timestamp at which the callback is fired.</param>
        /// <param name="cancellationToken">An optional cancellation token to cancel the task from outside.</param>
        /// <returns>A <see cref="ScheduleToken"/> that allows the task to be canceled.</returns>
        public static ScheduleToken Schedule(this IScheduler scheduler, Action<CancellationToken> invocation, DateTimeOffset timestamp, CancellationToken cancellationToken = default(CancellationToken))
        {
            Guard.NotNull(scheduler, nameof(scheduler));
            Guard.NotNull(invocation, nameof(invocation));

            // The timestamp becomes a relative delay once, at scheduling time. The scheduler
            // itself only works with delays.
            var delay = DelayUntilTimestamp(timestamp);
            return scheduler.Schedule(invocation, delay, cancellationToken);
        }

        /// <summary>
        /// Schedules a callback that is invoked after a given delay.
        /// </summary>
        /// <param name="scheduler">The scheduler responsible for managing the task.</param>
        /// <param name="asyncInvocation">The method that is invoked once the delay has passed by and is then asynchronously executed.</param>
        /// <param name="delay">The timespan that has to pass until the callback is invoked.</param>
        /// <param name="cancellationToken">An optional cancellation token to cancel the task from outside.</param>
        /// <returns>A <see cref="ScheduleToken"/> that allows the task to be canceled.</returns>
        public static ScheduleToken Schedule(this IScheduler scheduler, Func<Task> asyncInvocation, TimeSpan delay, CancellationToken cancellationToken = default(CancellationToken))
        {
            Guard.NotNull(scheduler, nameof(scheduler));
            Guard.NotNull(asyncInvocation, nameof(asyncInvocation));

            // The lambda returns the task from asyncInvocation, so it binds to the
            // Func<CancellationToken, Task> overload. The scheduler's token is dropped.
            return scheduler.Schedule(_ => asyncInvocation(), delay, cancellationToken);
        }

        /// <summary>
        /// Schedules a callback that is invoked at a given timestamp.
        /// </summary>
        /// <param name="scheduler">The scheduler responsible for managing the task.</param>
        /// <param name="asyncInvocation">The method that is invoked once the delay has passed by and is then asynchronously executed.</param>
        /// <param name="timestamp">The timestamp at which the callback is fired.</param>
        /// <param name="cancellationToken">An optional cancellation token to cancel the task from outside.</param>
        /// <returns>A <see cref="ScheduleToken"/> that allows the task to be canceled.</returns>
        public static ScheduleToken Schedule(this IScheduler scheduler, Func<Task> asyncInvocation, DateTimeOffset timestamp, CancellationToken cancellationToken = default(CancellationToken))
        {
            Guard.NotNull(scheduler, nameof(scheduler));
            Guard.NotNull(asyncInvocation, nameof(asyncInvocation));

            // Goes through the Func<CancellationToken, Task> timestamp overload, which does the
            // delay conversion.
            return scheduler.Schedule(_ => asyncInvocation(), timestamp, cancellationToken);
        }

        /// <summary>
        /// Schedules a callback that is invoked at a given timestamp.
        /// </summary>
        /// <param name="scheduler">The scheduler responsible for managing the task.</param>
        /// <param name="asyncInvocation">The method that is invoked once the delay has passed by and is then asynchronously executed.</param>
        /// <param name="timestamp">The timestamp at which the callback is fired.</param>
        /// <param name="cancellationToken">An optional cancellation token to cancel the task from outside.</param>
        /// <returns>A <see cref="ScheduleToken"/> that allows the task to be canceled.</returns>
        public static ScheduleToken Schedule(this IScheduler scheduler, Func<CancellationToken, Task> asyncInvocation, DateTimeOffset timestamp, CancellationToken cancellationToken = default(CancellationToken))
        {
            Guard.NotNull(scheduler, nameof(scheduler));
            Guard.NotNull(asyncInvocation, nameof(asyncInvocation));

            var delay = DelayUntilTimestamp(timestamp);
            return scheduler.Schedule(asyncInvocation, delay, cancellationToken);
        }

        /// <summary>
        /// Time left until the timestamp, measured against DateTimeReference.Now. For example, a
        /// timestamp of 12:00:10 with Now at 12:00:00 gives a delay of 10 seconds.
        /// </summary>
        private static TimeSpan DelayUntilTimestamp(DateTimeOffset timestamp)
        {
            var delay = timestamp.Subtract(DateTimeReference.Now);
            // The check is strict, so a timestamp equal to Now throws just like one in the past.
            Guard.That<ArgumentException>(delay > TimeSpan.Zero, "You have to pass a timestamp in the feature", nameof(timestamp));
            return delay;
        }
    }
}
