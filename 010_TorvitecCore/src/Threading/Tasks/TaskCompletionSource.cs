/*
 * Offers a completion source without a result by wrapping a TaskCompletionSource<bool>. The
 * exposed Task is the inner Task<bool> typed as a plain Task, and SetResult or TrySetResult
 * complete it with true, a value callers never see. Every other member forwards to the inner
 * source, so the usual rules hold: a Set method on an already completed source throws
 * InvalidOperationException, while the matching Try method returns false and leaves the first
 * outcome in place.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Torvitec.Core.Threading.Tasks {
  public class TaskCompletionSource {
    readonly TaskCompletionSource<bool> _underlyingSource;

    public Task Task => _underlyingSource.Task;

    public TaskCompletionSource() {
      _underlyingSource = new TaskCompletionSource<bool>();
    }

    public TaskCompletionSource(object state) {
      _underlyingSource = new TaskCompletionSource<bool>(state);
    }

    /// <summary>
    /// The state becomes the Task's AsyncState, and the options are passed on; for example,
    /// RunContinuationsAsynchronously keeps continuations off the completing thread.
    /// </summary>
    public TaskCompletionSource(object state, TaskCreationOptions creationOptions) {
      _underlyingSource = new TaskCompletionSource<bool>(state, creationOptions);
    }

    public TaskCompletionSource(TaskCreationOptions creationOptions) {
      _underlyingSource = new TaskCompletionSource<bool>(creationOptions);
    }

    public void SetCanceled() {
      _underlyingSource.SetCanceled();
    }

    public void SetException(IEnumerable<Exception> exceptions) {
      _underlyingSource.SetException(exceptions);
    }

    public void SetException(Exception exception) {
      _underlyingSource.SetException(exception);
    }

    public void SetResult() {
      _underlyingSource.SetResult(true);
    }

    public bool TrySetCanceled() {
      return _underlyingSource.TrySetCanceled();
    }

    public bool TrySetCanceled(CancellationToken cancellationToken) {
      return _underlyingSource.TrySetCanceled(cancellationToken);
    }

    public bool TrySetException(IEnumerable<Exception> exceptions) {
      return _underlyingSource.TrySetException(exceptions);
    }

    public bool TrySetException(Exception exception) {
      return _underlyingSource.TrySetException(exception);
    }

    public bool TrySetResult() {
      return _underlyingSource.TrySetResult(true);
    }
  }
}
