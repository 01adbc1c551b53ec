/*
 * Provides a mutual-exclusion lock for async code on top of a one-slot AsyncSemaphore; the task
 * from LockAsync yields a disposable whose Dispose gives the slot back.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Torvitec.Core.Threading {
  public class AsyncLock {
    readonly AsyncSemaphore _semaphore;
    readonly Task<IDisposable> _releaser;

    public AsyncLock() {
      _semaphore = new AsyncSemaphore(1);
      _releaser = Task.FromResult((IDisposable)new Releaser(this));
    }

    public Task<IDisposable> LockAsync() {
      var wait = _semaphore.WaitAsync();
      // An immediate acquisition reuses the cached completed task; otherwise a synchronous
      // continuation hands out the same releaser once the wait completes.
      return wait.IsCompleted
        ? _releaser
        : wait.ContinueWith((_, state) => (IDisposable)state!,
          _releaser.Result, CancellationToken.None,
          TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
    }

    public bool Taken => _semaphore.CurrentCount == 0;

    sealed class Releaser : IDisposable {
      readonly AsyncLock _toRelease;

      internal Releaser(AsyncLock toRelease) {
        _toRelease = toRelease;
      }

      public void Dispose() {
        GC.SuppressFinalize(this);
        _toRelease._semaphore.Release();
      }
    }
  }
}
