/*
 * Schedules a synchronous or asynchronous callback to run after a delay, passing it a cancellation
 * token and returning a ScheduleToken for the scheduled call.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Torvitec.App.Core.Timers
{
    public interface IScheduler
    {
        ScheduleToken Schedule(Action<CancellationToken> invocation, TimeSpan delay,
            CancellationToken cancellationToken = default(CancellationToken));

        ScheduleToken Schedule(Func<CancellationToken, Task> asyncInvocation, TimeSpan delay,
            CancellationToken cancellationToken = default(CancellationToken));
    }
}
