using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Torvitec.Core.Threading.Tasks {
  /// <summary>
  /// Runs queued task factories one after another, each awaited before the next starts.
  /// </summary>
  public class TaskSequenceHandler {
    private List<Func<Task>> _queue = new List<Func<Task>>();
    private bool _isRunning;
    public bool IsRunning => _isRunning;

    public void Add(Func<Task> task) {
      lock (_queue) {
        _queue.Add(task);
      }
    }

    public async Task ShowSequenceAsync(CancellationToken token = default) {
      // A call while a run is in progress returns immediately without running anything.
      if (_isRunning)
        return;

      // StartNew with an async lambda returns the outer task, which completes at the first await
      // inside, not when the sequence ends.
      await Task.Factory.StartNew(() => ExecuteTasks(token), token, TaskCreationOptions.LongRunning,
        TaskScheduler.Default).ConfigureAwait(false);
    }

    /// <summary>
    /// The running flag is only reset on success; an exception or cancellation leaves it true.
    /// </summary>
    private async Task ExecuteTasks(CancellationToken token) {
      _isRunning = true;
      // This semaphore is local to each run, so it does not serialize separate runs.
      var s = new SemaphoreSlim(1);
      await s.WaitAsync(token).ConfigureAwait(false);
      // Queued factories stay in the list, so each run executes all of them again.
      foreach (var task in _queue) {
        token.ThrowIfCancellationRequested();
        await task().ConfigureAwait(false);
      }

      s.Release();
      _isRunning = false;
    }
  }
}
