/*
 * Runs actions as thread-pool work items and hands back a Task for each. The two non-generic
 * overloads start the work at once. The generic ones start nothing themselves; they return a
 * delegate of the same arity that queues a new work item every time it is called. An exception
 * thrown by the action ends up in the returned task rather than reaching the caller.
 */
using System;
using System.Threading.Tasks;

namespace Torvitec.App.Core.BlueConnect.Api.Devices
{
    /// <summary>
    /// Moves work off the thread a device callback arrives on: the work runs on the thread pool,
    /// so continuations of the tasks it completes never block the device's own thread.
    /// </summary>
    public static class DeviceOperation
    {
        public static Task ExecuteDelayed(Action action)
        {
            return Task.Run(action);
        }

        /// <summary>
        /// Task.Run unwraps a Func&lt;Task&gt;, so the returned task finishes only when the task
        /// returned by the action finishes, and it faults with that task's exception.
        /// </summary>
        public static Task ExecuteDelayed(Func<Task> action)
        {
            return Task.Run(action);
        }

        /// <summary>
        /// Arguments are captured when the returned delegate is invoked. For example, f =
        /// ExecuteDelayed&lt;int&gt;(handler) followed by f(5) queues handler(5), and calling f
        /// twice queues two independent runs with no ordering between them.
        /// </summary>
        public static Func<T1, Task> ExecuteDelayed<T1>(Action<T1> action)
        {
            return (a1) => Task.Run(() => action(a1));
        }

        public static Func<T1, T2, Task> ExecuteDelayed<T1, T2>(Action<T1, T2> action)
        {
            return (a1, a2) => Task.Run(() => action(a1, a2));
        }

        public static Func<T1, T2, T3, Task> ExecuteDelayed<T1, T2, T3>(Action<T1, T2, T3> action)
        {
            return (a1, a2, a3) => Task.Run(() => action(a1, a2, a3));
        }

        public static Func<T1, T2, T3, T4, Task> ExecuteDelayed<T1, T2, T3, T4>(Action<T1, T2, T3, T4> action)
        {
            return (a1, a2, a3, a4) => Task.Run(() => action(a1, a2, a3, a4));
        }

        public static Func<T1, T2, T3, T4, T5, Task> ExecuteDelayed<T1, T2, T3, T4, T5>(Action<T1, T2, T3, T4, T5> action)
        {
            return (a1, a2, a3, a4, a5) => Task.Run(() => action(a1, a2, a3, a4, a5));
        }

        public static Func<T1, T2, T3, T4, T5, T6, Task> ExecuteDelayed<T1, T2, T3, T4, T5, T6>(Action<T1, T2, T3, T4, T5, T6> action)
        {
            return (a1, a2, a3, a4, a5, a6) => Task.Run(() => action(a1, a2, a3, a4, a5, a6));
        }

        public static Func<T1, T2, T3, T4, T5, T6, T7, Task> ExecuteDelayed<T1, T2, T3, T4, T5, T6, T7>(Action<T1, T2, T3, T4, T5, T6, T7> action)
        {
            return (a1, a2, a3, a4, a5, a6, a7) => Task.Run(() => action(a1, a2, a3, a4, a5, a6, a7));
        }

        public static Func<T1, T2, T3, T4, T5, T6, T7, T8, Task> ExecuteDelayed<T1, T2, T3, T4, T5, T6, T7, T8>(Action<T1, T2, T3, T4, T5, T6, T7, T8> action)
        {
            return (a1, a2, a3, a4, a5, a6, a7, a8) => Task.Run(() => action(a1, a2, a3, a4, a5, a6, a7, a8));
        }

        public static Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, Task> ExecuteDelayed<T1, T2, T3, T4, T5, T6, T7, T8, T9>(Action<T1, T2, T3, T4, T5, T6, T7, T8, T9> action)
        {
            return (a1, a2, a3, a4, a5, a6, a7, a8, a9) => Task.Run(() => action(a1, a2, a3, a4, a5, a6, a7, a8, a9));
        }
    }
}
