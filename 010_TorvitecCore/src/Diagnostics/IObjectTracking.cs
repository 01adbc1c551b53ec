/*
 * Contract for tracking objects: track, untrack, mark disposed, force collection, list living
 * instances, assert none remain.
 */
#nullable enable
#pragma warning disable 1591

namespace Torvitec.Core.Diagnostics;

public interface IObjectTracking
{
    void AssumeNoLivingInstances ();

    void CollectGarbage ();

    IEnumerable<object> LivingInstances { get; }

    void MarkDisposed (object instance);

    void StopTracking (object instance);

    void Track (object instance);
}
