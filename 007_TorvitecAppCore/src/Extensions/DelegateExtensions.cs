/*
 * Adapts delegates to the shape a caller needs. Bind removes the last parameter of an action by
 * fixing its argument. InterceptFailures drops the Task result of an asynchronous delegate so it
 * can be passed where a plain Action is expected. The two combine with
 * DeviceOperation.ExecuteDelayed, whose generic overloads return the Func<..., Task> that
 * InterceptFailures accepts.
 */
using System;
using System.Threading.Tasks;
using Torvitec.Core.Threading.Tasks;

namespace Torvitec.App.Core.Extensions
{
    /// <summary>
    /// Bind fixes the last argument of an action; InterceptFailures turns an asynchronous
    /// operation into an action whose failures are observed instead of left unobserved.
    /// </summary>
    public static class DelegateExtensions
    {
        /// <summary>
        /// The bound value is captured once, when Bind is called. Every call of the returned action
        /// passes that same value, so a reference-type argument that is mutated later is seen in
        /// its mutated state.
        /// </summary>
        public static Action Bind<TBound>(this Action<TBound> action, TBound bound)
        {
            return () => action(bound);
        }

        /// <summary>
        /// For example, log of type Action&lt;int, string&gt; bound with "door" gives an
        /// Action&lt;int&gt;, and calling it with 5 runs log(5, "door").
        /// </summary>
        public static Action<T1> Bind<T1, TBound>(this Action<T1, TBound> action, TBound bound)
        {
            return (a1) => action(a1, bound);
        }

        public static Action<T1, T2> Bind<T1, T2, TBound>(this Action<T1, T2, TBound> action, TBound bound)
        {
            return (a1, a2) => action(a1, a2, bound);
        }

        public static Action<T1, T2, T3> Bind<T1, T2, T3, TBound>(this Action<T1, T2, T3, TBound> action, TBound bound)
        {
            return (a1, a2, a3) => action(a1, a2, a3, bound);
        }

        public static Action<T1, T2, T3, T4> Bind<T1, T2, T3, T4, TBound>(this Action<T1, T2, T3, T4, TBound> action, TBound bound)
        {
            return (a1, a2, a3, a4) => action(a1, a2, a3, a4, bound);
        }

        public static Action<T1, T2, T3, T4, T5> Bind<T1, T2, T3, T4, T5, TBound>(this Action<T1, T2, T3, T4, T5, TBound> action, TBound bound)
        {
            return (a1, a2, a3, a4, a5) => action(a1, a2, a3, a4, a5, bound);
        }

        /// <summary>
        /// The returned action starts the operation and hands the task to InterceptFailures without
        /// awaiting it, so the caller learns nothing about completion or failure.
        /// </summary>
        public static Action<T1> InterceptFailures<T1>(this Func<T1, Task> operation)
        {
            return (a1) => operation(a1).InterceptFailures();
        }

        /// <summary>
        /// For example, DeviceOperation.ExecuteDelayed&lt;byte,
        /// short&gt;(handler).InterceptFailures() yields an Action&lt;byte, short&gt; that queues
        /// handler on the thread pool on each call.
        /// </summary>
        public static Action<T1, T2> InterceptFailures<T1, T2>(this Func<T1, T2, Task> operation)
        {
            return (a1, a2) => operation(a1, a2).InterceptFailures();
        }

        public static Action<T1, T2, T3> InterceptFailures<T1, T2, T3>(this Func<T1, T2, T3, Task> operation)
        {
            return (a1, a2, a3) => operation(a1, a2, a3).InterceptFailures();
        }

        public static Action<T1, T2, T3, T4> InterceptFailures<T1, T2, T3, T4>(this Func<T1, T2, T3, T4, Task> operation)
        {
            return (a1, a2, a3, a4) => operation(a1, a2, a3, a4).InterceptFailures();
        }

        public static Action<T1, T2, T3, T4, T5> InterceptFailures<T1, T2, T3, T4, T5>(this Func<T1, T2, T3, T4, T5, Task> operation)
        {
            return (a1, a2, a3, a4, a5) => operation(a1, a2, a3, a4, a5).InterceptFailures();
        }

        public static Action<T1, T2, T3, T4, T5, T6> InterceptFailures<T1, T2, T3, T4, T5, T6>(this Func<T1, T2, T3, T4, T5, T6, Task> operation)
        {
            return (a1, a2, a3, a4, a5, a6) => operation(a1, a2, a3, a4, a5, a6).InterceptFailures();
        }

        public static Action<T1, T2, T3, T4, T5, T6, T7> InterceptFailures<T1, T2, T3, T4, T5, T6, T7>(this Func<T1, T2, T3, T4, T5, T6, T7, Task> operation)
        {
            return (a1, a2, a3, a4, a5, a6, a7) => operation(a1, a2, a3, a4, a5, a6, a7).InterceptFailures();
        }

        public static Action<T1, T2, T3, T4, T5, T6, T7, T8> InterceptFailures<T1, T2, T3, T4, T5, T6, T7, T8>(this Func<T1, T2, T3, T4, T5, T6, T7, T8, Task> operation)
        {
            return (a1, a2, a3, a4, a5, a6, a7, a8) => operation(a1, a2, a3, a4, a5, a6, a7, a8).InterceptFailures();
        }

        /// <summary>
        /// The overloads stop at nine parameters, matching the largest ExecuteDelayed overload.
        /// </summary>
        public static Action<T1, T2, T3, T4, T5, T6, T7, T8, T9> InterceptFailures<T1, T2, T3, T4, T5, T6, T7, T8, T9>(this Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, Task> operation)
        {
            return (a1, a2, a3, a4, a5, a6, a7, a8, a9) => operation(a1, a2, a3, a4, a5, a6, a7, a8, a9).InterceptFailures();
        }
    }
}
