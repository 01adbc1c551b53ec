using System;
using System.Threading.Tasks;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Pipelining.Callbacks
{
    /// <summary>
    ///     Represents a generic stage callback.
    /// </summary>
    public abstract class StageCallback
    {
        /// <summary>
        ///     Performs the callback.
        /// </summary>
        /// <param name="stage">The stage which invokes the callback.</param>
        /// <param name="ex">An exception (if any).</param>
        /// <returns>Returns a task which can be awaited until the callback has been performed.</returns>
        public abstract Task InvokeAsync(IStage stage, Exception ex = null);
    }

    /// <summary>
    ///     Represents a generic stage callback for a specific stage type using an action without exception.
    /// </summary>
    /// <typeparam name="T">The type of the stage the callback refers to.</typeparam>
    public class StageCallback<T> : StageCallback where T : class, IStage
    {
        /// <summary>
        /// Each instance sets exactly one of these two delegates, depending on which constructor
        /// was used.
        /// </summary>
        private readonly Func<T, Exception, Task> _exceptionCallback;
        private readonly Func<T, Task> _callback;

        /// <summary>
        ///     Initializes a new instance of a <see cref="StageCallback{T}" />.
        /// </summary>
        /// <param name="callback">The callback to execute.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="callback" /> is <c>null</c>.</exception>
        public StageCallback(Func<T, Task> callback)
        {
            Guard.NotNull(callback, nameof(callback));

            _callback = callback;
        }

        /// <summary>
        ///     Initializes a new instance of a <see cref="StageCallback{T}" />.
        /// </summary>
        /// <param name="callback">The callback to execute.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="callback" /> is <c>null</c>.</exception>
        public StageCallback(Func<T, Exception, Task> callback)
        {
            Guard.NotNull(callback, nameof(callback));

            _exceptionCallback = callback;
        }

        /// <summary>
        ///     Invokes the callback if the stage matches the callbacks specialized type.
        /// </summary>
        /// <param name="stage">The stage which invokes the callback.</param>
        /// <param name="ex">An exception (if any).</param>
        /// <returns>Returns a task which can be awaited until the callback has been performed.</returns>
        public override Task InvokeAsync(IStage stage, Exception ex = null)
        {
            Guard.NotNull(stage, nameof(stage));

            // ReSharper disable once ArrangeRedundantParentheses
            if (!(stage is T concreteStage))
            {
                // A stage that is not a T is skipped, so using IStage as T matches every stage.
                return Task.CompletedTask;
            }

            // The exception-aware delegate takes precedence; the plain one never sees the
            // exception.
            return _exceptionCallback == null
                ? _callback(concreteStage)
                : _exceptionCallback(concreteStage, ex);
        }
    }
}
