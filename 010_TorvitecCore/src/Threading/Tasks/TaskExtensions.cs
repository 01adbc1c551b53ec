using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Torvitec.Core.Threading.Tasks {
  public static class TaskExtensions {
    /// <summary>
    ///     Intercept all exceptions on fault and make sure to break the process in that case.
    /// </summary>
    /// <param name="task">The task to watch.</param>
    public static void InterceptFailures(this Task task) {
      if (task == null) return;
      // The continuation also runs on cancellation; OnTaskFaulted ignores that case because
      // Exception is null there.
      task.ContinueWith(OnTaskFaulted, CancellationToken.None, TaskContinuationOptions.NotOnRanToCompletion,
        TaskScheduler.Default);
    }

    /// <summary>
    ///     Intercept all exceptions on fault using the specified scheduler and make sure to
    ///     break the process in that case.
    /// </summary>
    /// <param name="task">The task to watch.</param>
    /// <param name="scheduler">The scheduler to use for invoking the failure callback.</param>
    public static void InterceptFailures(this Task task, TaskScheduler scheduler) {
      if (task == null) return;
      task.ContinueWith(OnTaskFaulted, CancellationToken.None, TaskContinuationOptions.NotOnRanToCompletion, scheduler);
    }

    static void OnTaskFaulted(Task task) {
      // Reading Exception marks the fault as observed, so it will not be reported as unobserved
      // later.
      if (task.Exception == null) return;

      // Outside a debugger a fault is only observed, never rethrown.
      if (Debugger.IsAttached) Debugger.Break();
    }

    /// <summary>
    /// The callback runs only when the task ran to completion; on fault or cancel the returned task
    /// is canceled.
    /// </summary>
    public static Task AndThen(this Task task, Action callback, CancellationToken cancellationToken = default) {
      Guard.NotNull(task, nameof(task));
      return task.ContinueWith(_ => callback(), cancellationToken, TaskContinuationOptions.OnlyOnRanToCompletion,
        TaskScheduler.Default);
    }

    public static Task<TResult> AndThen<TResult>(this Task task, Func<TResult> callback,
      CancellationToken cancellationToken = default) {
      Guard.NotNull(task, nameof(task));
      return task.ContinueWith(_ => callback(), cancellationToken, TaskContinuationOptions.OnlyOnRanToCompletion,
        TaskScheduler.Default);
    }

    /// <summary>
    /// The condition is a value copy, so the loop sees no later change: true returns at once, false
    /// waits until timeout or forever with -1.
    /// </summary>
    public static async Task WaitUntil(bool condition, int frequency = 25, int timeout = -1) {
      var cts = new CancellationTokenSource();
      var wt = Task.Run(async () => {
        while (!condition && !cts.IsCancellationRequested)
          await Task.Delay(frequency).ConfigureAwait(false);
      });

      // Whichever task finishes first decides; when the delay wins, TimeoutException is thrown.
      if (wt != await Task.WhenAny(wt, Task.Delay(timeout)).ConfigureAwait(false)) {
        cts.Cancel();
        throw new TimeoutException();
      }
    }
  }
}
