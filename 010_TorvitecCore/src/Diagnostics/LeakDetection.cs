/*
 * Keeps weak references to objects so that objects never marked disposed can be found. Track
 * records each object, plus any extra objects from CollectTrackableInstances, with the caller's
 * stack trace. MarkDisposed flags matching entries, and StopTracking moves them to an exclusion
 * list that later Track calls check. CollectLivingInstances, which backs LivingInstances and
 * AssumeNoLivingInstances, reports entries whose target is still reachable and not flagged;
 * calling CollectGarbage first lets unreachable targets drop out. Entries whose target was
 * collected are pruned by whichever sweep meets them, under a lock on the tracked list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;


namespace Torvitec.Core.Diagnostics {
  public class LeakDetection : IObjectTracking {
    /// <summary>
    /// Entries for watched objects; this list is also the lock object for Track's additions,
    /// MarkDisposed, StopTracking and CollectLivingInstances.
    /// </summary>
    private readonly List<TrackedInstance> _instances = new List<TrackedInstance>();
    /// <summary>
    /// Objects excluded from tracking; IsUntracked counts only entries whose target is still alive,
    /// and nothing in this class removes entries from this list.
    /// </summary>
    private readonly List<TrackedInstance> _untrackedInstances = new List<TrackedInstance>();
    /// <summary>
    /// Process-wide instance returned by Default; it can be replaced but never set to null.
    /// </summary>
    private static IObjectTracking _default = new LeakDetection();

    /// <summary>
    ///     Use the given tracking
    /// </summary>
    public static IObjectTracking Default {
      get => _default;
      set {
        Guard.NotNull(value, nameof(value));
        _default = value;
      }
    }

    /// <summary>
    /// Drops the first two lines of the trace text and joins the rest again, so a five-line trace
    /// yields its last three lines.
    /// </summary>
    private static string ParentStackTrace(LeakDetection instance, string stackTrace) {
      var lines = stackTrace.Split('\n');
      var parentStackTrace = new string[lines.Length - 2];
      Array.Copy(lines, 2, parentStackTrace, 0, parentStackTrace.Length);
      return string.Join("\n", parentStackTrace);
    }

    /// <summary>
    ///     Starts thracking all IDisposable instances
    /// </summary>
    /// <param name="instance">The IDisposable instance</param>
    public void Track(object instance) {
      Guard.NotNull(instance, nameof(instance));
      if (IsUntracked(instance))
        return;

      // The trace is captured once and shared by every entry added below, including extra
      // instances from CollectTrackableInstances.
      var tracking = $"Tracked by {instance.GetType().FullName} at\n{ParentStackTrace(this, Environment.StackTrace)}";

      // Null results from an override and excluded objects are skipped; the same object tracked
      // twice gets two entries.
      lock (_instances)
        foreach (var sub in CollectTrackableInstances(instance))
          if (sub != null && !IsUntracked(sub))
            _instances.Add(new TrackedInstance(sub, tracking));
    }

    /// <summary>
    ///     Client code may overwrite this to return some more instances for being tracked
    /// </summary>
    /// <returns>Instances</returns>
    protected virtual IEnumerable<object> CollectTrackableInstances(object instance) {
      // By default this yields only the given object; overrides can add related objects, and both
      // Track and StopTracking walk them.
      yield return instance;
    }

    /// <summary>
    ///     Detects IDisposables that are garbage collected without calling Dispose first
    /// </summary>
    /// <param name="instance">The IDisposable</param>
    public void MarkDisposed(object instance) {
      Guard.NotNull(instance, nameof(instance));
      // One pass prunes entries whose target was collected and flags every live entry that points
      // at this object; flagged entries stay in the list, but CollectLivingInstances no longer
      // reports them.
      lock (_instances)
        for (var i = 0; i < _instances.Count; i++)
          if (!_instances[i].IsAlive) {
            _instances[i].Dispose();
            _instances.RemoveAt(i);
            // Steps back so the element that shifted into slot i is not skipped.
            i--;
          }
          else if (_instances[i].References(instance)) {
            _instances[i].IsDisposed = true;
          }
    }

    /// <summary>
    ///     Stops tracking abandoned IDisposables as far as LeakDetection cares
    /// </summary>
    /// <param name="instance">The IDisposable</param>
    public void StopTracking(object instance) {
      Guard.NotNull(instance, nameof(instance));
      lock (_instances) {
        if (IsUntracked(instance))
          return;

        var isUntracked = false;

        // Each matching entry moves to the exclusion list, and dead entries met along the way are
        // pruned.
        foreach (var sub in CollectTrackableInstances(instance))
          for (var i = 0; i < _instances.Count; i++)
            if (_instances[i].IsAlive) {
              if (_instances[i].References(sub)) {
                _untrackedInstances.Add(_instances[i]);
                // Only a match on the passed object itself counts here; matches on extra collected
                // instances do not.
                isUntracked |= sub == instance;
                _instances.RemoveAt(i);
                i--;
              }
            }
            else {
              _instances[i].Dispose();
              _instances.RemoveAt(i);
              i--;
            }

        // When the object had no live tracked entry, a new exclusion entry is created so later
        // Track calls on it return early.
        if (!isUntracked)
          _untrackedInstances.Add(new TrackedInstance(instance, ParentStackTrace(this, Environment.StackTrace)));
      }
    }

    /// <summary>
    ///     Enumerates over all un-disposed instances still lurking around
    /// </summary>
    public IEnumerable<object> LivingInstances => CollectLivingInstances().Select(tuple => tuple.Item1);

    /// <summary>
    ///     Assumes that all tracked instances are disposed
    /// </summary>
    public void AssumeNoLivingInstances() {
      var livingInstances = CollectLivingInstances();
      if (livingInstances.Count <= 0) {
        Console.WriteLine("No living instances 👏");
        return;
      }

      Console.WriteLine($"{livingInstances.Count} living instances:");

      for (var i = 0; i < livingInstances.Count; i++) {
        Console.WriteLine($"#{i} {livingInstances[i].Item2}");
        Console.WriteLine(livingInstances[i].Item2.TrackedAt);
      }

      // Pauses an attached debugger so the printed entries can be inspected; without a debugger
      // the method only prints.
      if (System.Diagnostics.Debugger.IsAttached)
        System.Diagnostics.Debugger.Break();
    }

    /// <summary>
    ///     Triggers a garbage collection including finalizers
    /// </summary>
    public void CollectGarbage() {
      // Runs a full blocking collection, waits for finalizers, then collects again to reclaim
      // objects released by those finalizers.
      GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced, true, true);
      GC.WaitForPendingFinalizers();
      GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced, true, true);
    }

    private bool IsUntracked(object instance) {
      for (var i = 0; i < _untrackedInstances.Count; i++)
        if (_untrackedInstances[i].IsAlive && _untrackedInstances[i].References(instance))
          return true;

      return false;
    }

    private List<(object, TrackedInstance)> CollectLivingInstances() {
      var livingInstances = new List<(object, TrackedInstance)>();
      lock (_instances) {
        for (var i = 0; i < _instances.Count; i++) {
          // Holding a strong reference here keeps the target from being collected between the null
          // check and the add.
          var referenced = _instances[i].Instance;
          if (referenced != null) {
            if (!_instances[i].IsDisposed)
              livingInstances.Add((referenced, _instances[i]));
          }
          else {
            _instances[i].Dispose();
            _instances.RemoveAt(i);
            i--;
          }
        }
      }

      return livingInstances;
    }
  }
}
