/*
 * Counts free slots and queues waiters in arrival order; a release hands its slot straight to the
 * oldest waiter instead of raising the count.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torvitec.Core.Threading {
  public class AsyncSemaphore {
    public int CurrentCount { get; private set; }

    static readonly Task _completed = Task.FromResult(true);

    readonly Queue<TaskCompletionSource<bool>> _waiters = new Queue<TaskCompletionSource<bool>>();

    public AsyncSemaphore(int initialCount) {
      if (initialCount < 0) throw new ArgumentOutOfRangeException(nameof(initialCount));
      CurrentCount = initialCount;
    }

    public Task WaitAsync() {
      lock (_waiters) {
        if (CurrentCount > 0) {
          CurrentCount--;
          return _completed;
        }

        var waiter = new TaskCompletionSource<bool>();
        _waiters.Enqueue(waiter);
        return waiter.Task;
      }
    }

    /// <summary>
    /// With one slot, the first WaitAsync takes it (count 0) and a second one waits; Release
    /// completes the second while the count stays 0, and a further Release raises it to 1.
    /// </summary>
    public void Release() {
      TaskCompletionSource<bool> toRelease = null;
      lock (_waiters) {
        if (_waiters.Count > 0)
          toRelease = _waiters.Dequeue();
        else
          CurrentCount++;
      }

      // The waiter is completed outside the lock, so its continuations never run while the lock is
      // held.
      if (toRelease != null)
        toRelease.SetResult(true);
    }
  }
}
