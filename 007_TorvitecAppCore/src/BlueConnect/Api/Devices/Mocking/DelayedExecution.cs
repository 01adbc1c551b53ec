using System;
using System.Threading.Tasks;
using Torvitec.Core;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Configuration
{
    /// <summary>
    /// Utility class for applying a delay when executing methods. 
    /// </summary>
    public class DelayedExecution
    {
        /// <summary>
        /// Default delay for method executions.
        /// </summary>
        public static readonly TimeSpan DefaultDelay = TimeSpan.FromMilliseconds(400d);

        /// <summary>
        /// Gets the delay to apply
        /// </summary>
        public TimeSpan Delay { get; }

        public DelayedExecution() : this(DefaultDelay)
        {
        }

        public DelayedExecution(TimeSpan delay)
        {
            // The check requires a strictly positive delay, so a zero TimeSpan is rejected as well
            // as a negative one.
            Guard.That<ArgumentException>(delay.TotalMilliseconds > 0d, "The given delay has to be non-negative", nameof(delay));
            Delay = delay;
        }

        /// <summary>
        /// Executes the given method with the predefined delay.
        /// </summary>
        /// <param name="method">The method to execute.</param>
        /// <returns>A task representing the delayed execution.</returns>
        public Task Execute(Action method)
        {
            Guard.NotNull(method, nameof(method));
            // The action runs as a continuation on the default scheduler after the delay, so it is
            // never on the caller's thread; an exception it throws ends up in the returned task
            // instead of at the caller.
            return Task.Delay(Delay).ContinueWith(_ => method(), TaskScheduler.Default);
        }

        /// <summary>
        /// Executes one of the given methods based in the given condition with the predefined delay.
        /// </summary>
        /// <param name="condition">The condition that determines which method is executed.</param>
        /// <param name="trueMethod">The method that is executed when the condition is true.</param>
        /// <param name="falseMethod">The method that is executed when the condition is false.</param>
        /// <returns>A task representing the delayed execution.</returns>
        public Task ExecuteConditional(bool condition, Action trueMethod, Action falseMethod)
        {
            // Only the chosen action goes through Execute's null check, so the action that is not
            // chosen may be null.
            if (condition)
            {
                return Execute(trueMethod);
            }

            return Execute(falseMethod);
        }
    }
}
