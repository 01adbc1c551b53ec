/*
 * Unit tests for three Torvitec.Core helpers: Guard's argument checks, AsyncLock's waiting, and
 * how DisposablesCollection disposes items or only forgets them.
 */
using Torvitec.Core;
using Torvitec.Core.Collections.ObjectModel;
using Torvitec.Core.Threading;

namespace Base.Tests;

public class GuardTests
{
    private enum Color { Red = 1, Blue = 2 }

    [Fact]
    public void Guards_reject_bad_arguments_under_the_callers_name()
    {
        Assert.Equal("device", Assert.Throws<ArgumentNullException>(() => Guard.NotNull(null, "device")).ParamName);
        Assert.Throws<ArgumentNullException>(() => Guard.NotNullOrWhiteSpace(null, "code"));
        Assert.Equal("code", Assert.Throws<ArgumentException>(() => Guard.NotNullOrWhiteSpace("  ", "code")).ParamName);
        Assert.Throws<ArgumentException>(() => Guard.NotEmpty(Guid.Empty, "id"));
        // Color defines only 1 and 2, so casting 3 gives a value outside the enum, which
        // ValueExists rejects.
        Assert.Throws<ArgumentException>(() => Guard.ValueExists((Color)3));
        Assert.Throws<InvalidOperationException>(() => Guard.That<InvalidOperationException>(false, "nope"));
        Guard.NotEmpty("  ", "name"); // only the zero-length string is empty
    }

    [Fact]
    public void InRange_honours_inclusive_and_exclusive_bounds()
    {
        // Bounds are inclusive unless switched off: 5 passes in 1..5, but throws once the upper
        // bound is exclusive, as does 1 with an exclusive lower bound.
        Guard.InRange(5, "v", 1, 5);
        Assert.Throws<ArgumentOutOfRangeException>(() => Guard.InRange(5, "v", 1, 5, inclusiveUpperBounds: false));
        Assert.Throws<ArgumentOutOfRangeException>(() => Guard.InRange(1, "v", 1, 5, inclusiveLowerBounds: false));
    }

    [Fact]
    public void ItemsNotNull_yields_items_until_the_first_null()
    {
        var seen = new List<string>();
        // ItemsNotNull checks lazily: "a" is yielded before the null throws, so one item is seen
        // and ParamName carries the caller's name.
        var ex = Assert.Throws<ArgumentNullException>(() => { foreach (var s in Guard.ItemsNotNull(new[] { "a", null }, "keys")) seen.Add(s); });
        Assert.Equal(new[] { "a" }, seen);
        Assert.Equal("keys", ex.ParamName);
    }
}

public class AsyncLockTests
{
    [Fact]
    public async Task Second_holder_waits_until_the_first_releases()
    {
        var asyncLock = new AsyncLock();
        var first = await asyncLock.LockAsync();
        // The second request's task stays incomplete while the first handle is held; disposing
        // that handle below lets it complete.
        var second = asyncLock.LockAsync();
        Assert.False(second.IsCompleted);
        Assert.True(asyncLock.Taken);

        first.Dispose();
        (await second).Dispose();
        Assert.False(asyncLock.Taken);
    }
}

public class DisposablesCollectionTests
{
    private sealed class Probe : IDisposable
    {
        public int Disposed;
        public void Dispose() => Disposed++;
    }

    [Fact]
    public void Dispose_disposes_strong_and_live_weak_items_once_while_Clear_only_forgets()
    {
        var strong = new Probe();
        var weak = new Probe();
        var forgotten = new Probe();
        // The initializer adds weak with Add's default reference kind; strong is added with an
        // explicit strong reference.
        var collection = new DisposablesCollection { weak };
        collection.Add(strong, useWeakReference: false);
        Assert.Equal(2, collection.Count);

        collection.Dispose();
        // A second Dispose disposes nothing more: each probe counts one, and the collection is
        // empty.
        collection.Dispose();
        Assert.Equal(1, strong.Disposed);
        Assert.Equal(1, weak.Disposed);
        Assert.Empty(collection);

        collection.Add(forgotten);
        // Clear drops items without disposing them, so the following Dispose leaves forgotten
        // untouched at zero.
        collection.Clear();
        collection.Dispose();
        Assert.Equal(0, forgotten.Disposed);
    }
}
