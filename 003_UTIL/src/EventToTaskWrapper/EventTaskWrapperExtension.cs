/*
 * Builds a wrapper whose handler completes a fresh task with the event's args. TrySetResult keeps
 * only the first event; later ones are ignored.
 */
using System;
using System.Threading.Tasks;

namespace UTIL.EventToTaskWrapper
{
    public static class EventTaskWrapperExtension
    {
        public static EventToTaskWrapper<TEventArgs, EventHandler<TEventArgs>> FromEvent<TEventArgs>()
        {
            var tcs = new TaskCompletionSource<TEventArgs>();
            EventHandler<TEventArgs> eventHandler = (sender, e) => tcs.TrySetResult(e);
            return new EventToTaskWrapper<TEventArgs, EventHandler<TEventArgs>>(tcs, eventHandler);
        }
    }
}
