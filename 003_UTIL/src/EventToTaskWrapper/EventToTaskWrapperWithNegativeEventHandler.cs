/*
 * Works like EventToTaskWrapper, but also listens to a second, negative event that ends the wait
 * without a result. Both handlers share one TaskCompletionSource. Whichever acts on it first, the
 * success handler, the negative handler or the cancellation token, decides the outcome of Start.
 * Start subscribes both handlers before running the action and unsubscribes both in finally, so
 * neither stays attached once the await ends.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace UTIL.EventToTaskWrapper
{
    public sealed class EventToTaskWrapperWithNegativeEventHandler<TEventArgs, TEventHandler, TNegativeEventArgs, TNegativeEventHandler>
        where TEventHandler : class
        where TNegativeEventHandler : class
    {
        /// <summary>
        /// This class completes the task only through token cancellation; results and failures come
        /// solely from the handlers passed in.
        /// </summary>
        private readonly TaskCompletionSource<TEventArgs> _taskCompletionSource;
        private readonly TEventHandler _eventHandler;
        private readonly TNegativeEventHandler _negativeEventHandler;

        public EventToTaskWrapperWithNegativeEventHandler(TaskCompletionSource<TEventArgs> taskCompletionSource, TEventHandler eventHandler, TNegativeEventHandler negativeEventHandler)
        {
            _taskCompletionSource = taskCompletionSource;
            _eventHandler = eventHandler;
            _negativeEventHandler = negativeEventHandler;
        }

        /// <summary>
        /// Convert the handler contravariant.
        /// </summary>
        public EventToTaskWrapperWithNegativeEventHandler<TEventArgs, TOtherEventHandler, TNegativeEventArgs, TOtherNegativeEventHandler> WithHandlerConversion<TOtherEventHandler, TOtherNegativeEventHandler>(Converter<TEventHandler, TOtherEventHandler> converter, Converter<TNegativeEventHandler, TOtherNegativeEventHandler> negativeConverter) where TOtherEventHandler : class where TOtherNegativeEventHandler : class
        {
            // Both converters run once here, and the result keeps the same task, so the converted
            // handlers complete the original wait.
            return new EventToTaskWrapperWithNegativeEventHandler<TEventArgs, TOtherEventHandler, TNegativeEventArgs, TOtherNegativeEventHandler>(_taskCompletionSource, converter(_eventHandler), negativeConverter(_negativeEventHandler));
        }

        public async Task<TEventArgs> Start(Action<TEventHandler> subscribe, Action<TNegativeEventHandler> subscribeNegative, Action action, Action<TEventHandler> unsubscribe, Action<TNegativeEventHandler> unsubscribeNegative, CancellationToken cancellationToken)
        {
            subscribe(_eventHandler);
            // Subscribed before action() so that a failure raised synchronously by the action is
            // seen too.
            subscribeNegative(_negativeEventHandler);

            try
            {
                using (cancellationToken.Register(() => _taskCompletionSource.SetCanceled()))
                {
                    action();

                    return await _taskCompletionSource.Task;
                }
            }
            finally
            {
                unsubscribe(_eventHandler);
                // Removed after the positive handler, in the same order as the subscriptions.
                unsubscribeNegative(_negativeEventHandler);
            }
        }
    }
}
