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

      // StartNew with an async lambda returns an outer task; Unwrap gives a task that completes
      // when the sequence ends.
      await Task.Factory.StartNew(() => ExecuteTasks(token), token, TaskCreationOptions.LongRunning,
        TaskScheduler.Default).Unwrap().ConfigureAwait(false);
    }

    /// <summary>
    /// The running flag is reset when the run ends, whether it succeeds, fails or is cancelled.
    /// </summary>
    private async Task ExecuteTasks(CancellationToken token) {
      _isRunning = true;
      try {
      // This semaphore is local to each run, so it does not serialize separate runs.
      var s = new SemaphoreSlim(1);
      await s.WaitAsync(token).ConfigureAwait(false);
      // Queued factories stay in the list, so each run executes all of them again.
      List<Func<Task>> snapshot;
      lock (_queue) {
        snapshot = new List<Func<Task>>(_queue);
      }
      foreach (var task in snapshot) {
        token.ThrowIfCancellationRequested();
        await task().ConfigureAwait(false);
      }

      s.Release();
      } finally {
        _isRunning = false;
      }
    }
  }
}
