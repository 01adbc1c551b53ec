/*
 * Builds a wrapper for a success event and a failure event that share one task: the first
 * completes it with its args, and the second faults it.
 */
using System;
using System.Threading.Tasks;

namespace UTIL.EventToTaskWrapper
{
    public static class NegativeEventTaskWrapperExtension
    {
        public static EventToTaskWrapperWithNegativeEventHandler<TEventArgs, EventHandler<TEventArgs>, TNegativeEventArgs, EventHandler<TNegativeEventArgs>> FromEvent<TEventArgs, TNegativeEventArgs>()
        {
            var tcs = new TaskCompletionSource<TEventArgs>();
            EventHandler<TEventArgs> eventHandler = (sender, e) => tcs.TrySetResult(e);
            // Awaiting Start then throws TaskCanceledException, the same type as token
            // cancellation. Try ignores any event after the first.
            EventHandler<TNegativeEventArgs> negativeEventHandler = (sender, e) => tcs.TrySetException(new TaskCanceledException(tcs.Task));
            return new EventToTaskWrapperWithNegativeEventHandler<TEventArgs, EventHandler<TEventArgs>, TNegativeEventArgs, EventHandler<TNegativeEventArgs>>(tcs, eventHandler, negativeEventHandler);
        }
    }
}
