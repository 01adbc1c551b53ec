using System;

namespace Torvitec.Core.Disposables {
  public static class DisposerExtensions {
    public static void DisposeAll(this IDisposer disposer, params IDisposable[] disposables) {
      Guard.NotNull(disposer, nameof(disposer));
      Guard.NotNull(disposables, nameof(disposables));

      // Each item goes through the disposer, so null entries are handled there as well.
      foreach (var disposable in disposables) disposer.Dispose(disposable);
    }

    /// <summary>
    ///     Dispose the given IDisposable ref and then set it to null
    /// </summary>
    public static void DisposeRef(this IDisposer disposer, ref IDisposable disposable) {
      Guard.NotNull(disposer, nameof(disposer));

      // The reference is cleared even when the disposer swallowed an exception.
      disposer.Dispose(disposable);
      disposable = null;
    }

    /// <summary>
    ///     Dispose the given IDisposable ref and then set it to null
    /// </summary>
    public static void DisposeRef<T>(this IDisposer disposer, ref T disposable) where T : class, IDisposable {
      Guard.NotNull(disposer, nameof(disposer));

      disposer.Dispose(disposable);
      disposable = null;
    }
  }
}
