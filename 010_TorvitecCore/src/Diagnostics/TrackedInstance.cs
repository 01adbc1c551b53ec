/*
 * Holds a weak reference to one tracked object, together with its type, the trace text recorded
 * when tracking began, and a disposed flag that LeakDetection sets. Dispose drops the reference,
 * so afterwards IsAlive is false, Instance is null and References fails for any non-null object.
 */
using System;

namespace Torvitec.Core.Diagnostics {
  class TrackedInstance : IDisposable {
    public WeakReference<object> Reference { get; private set; }
    public Type InstanceType { get; private set; }
    public string TrackedAt { get; private set; }
    public bool IsDisposed { get; set; }

    public TrackedInstance(object instance, string trackedAt) {
      Guard.NotNull(instance, nameof(instance));
      Guard.NotNull(trackedAt, nameof(trackedAt));

      InstanceType = instance.GetType();
      Reference = new WeakReference<object>(instance);
      TrackedAt = trackedAt;
    }

    public bool IsAlive => Reference?.TryGetTarget(out _) ?? false;

    public object Instance {
      get {
        object result = null;
        Reference?.TryGetTarget(out result);
        return result;
      }
    }

    public bool References(object instance) {
      return Instance == instance;
    }

    public override string ToString() {
      // The disposed flag wins over liveness, so a flagged but still reachable object prints as
      // Disposed.
      var state = IsDisposed ? "Disposed" : IsAlive ? "Living" : "Dead";
      return $"{state} {InstanceType?.Name}";
    }

    public void Dispose() {
      Reference = null;
      IsDisposed = true;
    }
  }
}
