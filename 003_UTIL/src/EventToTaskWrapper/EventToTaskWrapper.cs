/*
 * Turns one raising of an event into an awaitable result. Start subscribes the handler, runs the
 * triggering action and awaits the shared TaskCompletionSource. It unsubscribes in finally, so
 * this happens on success, exception and cancellation alike.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace UTIL.EventToTaskWrapper
{
    public sealed class EventToTaskWrapper<TEventArgs, TEventHandler> where TEventHandler : class
    {
        private readonly TaskCompletionSource<TEventArgs> _taskCompletionSource;
        private readonly TEventHandler _eventHandler;

        public EventToTaskWrapper(TaskCompletionSource<TEventArgs> taskCompletionSource, TEventHandler eventHandler)
        {
            _taskCompletionSource = taskCompletionSource;
            _eventHandler = eventHandler;
        }

        /// <summary>
        /// Convert the handler contravariant.
        /// </summary>
        public EventToTaskWrapper<TEventArgs, TOtherEventHandler> WithHandlerConversion<TOtherEventHandler>(Converter<TEventHandler, TOtherEventHandler> converter) where TOtherEventHandler : class
        {
            // The converted wrapper shares the same TaskCompletionSource, so the new handler
            // completes the same task.
            return new EventToTaskWrapper<TEventArgs, TOtherEventHandler>(_taskCompletionSource, converter(_eventHandler));
        }

        public async Task<TEventArgs> Start(Action<TEventHandler> subscribe, Action action, Action<TEventHandler> unsubscribe, CancellationToken cancellationToken)
        {
            // Subscribing before action() means an event raised synchronously inside the action is
            // still caught.
            subscribe(_eventHandler);

            try
            {
                // Cancelling the token cancels the task, which makes the await throw. Disposing
                // the registration after the await keeps later cancellation from reaching the
                // task.
                using (cancellationToken.Register(() => _taskCompletionSource.SetCanceled()))
                {
                    action();

                    return await _taskCompletionSource.Task;
                }
            }
            finally
            {
                unsubscribe(_eventHandler);
            }
        }
    }
}
