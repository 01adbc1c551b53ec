using System;

namespace Torvitec.Core.Disposables {
  class DefaultDisposer : IDisposer {
    public void Dispose(IDisposable disposable) {
      try {
        DisposeCore(disposable);
        // DisposeCore runs first so a derived disposer can act before Dispose is called.
        disposable?.Dispose();
      }
      // This is exactly the thing a disposer should solve
      catch (ObjectDisposedException) { }
      catch (NullReferenceException) { }
    }

    /// <summary>
    /// Does nothing by default; its hook role depends on overriding code.
    /// </summary>
    public void DisposeCore(IDisposable disposable) { }
  }

  public static class Disposer {
    private static IDisposer _default;

    /// <summary>
    ///     Set the IDisposer to use.
    /// </summary>
    public static IDisposer Default {
      // Created lazily on first read; setting null brings back a fresh default on the next read.
      get => _default ?? (_default = new DefaultDisposer());
      set => _default = value;
    }
  }
}
