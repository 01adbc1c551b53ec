/*
 * Holds disposables in two lists, weakly or strongly referenced, each guarded by its own lock, and
 * on Dispose hands every live item to an IDisposer. Weak entries whose target has been garbage
 * collected stay in their list but are skipped by counting, lookup, copying, enumeration and
 * disposal. Strongly held items always come before weak ones in CopyTo and enumeration order.
 */
using Torvitec.Core.Disposables;

#nullable enable

namespace Torvitec.Core.Collections.ObjectModel;

public sealed class DisposablesCollection
    : ICollection<IDisposable>, IDisposable
{
    public DisposablesCollection (bool useWeakReferences = true)
        : this (Disposer.Default, useWeakReferences)
    {
    }

    /// <summary>
    /// Weak entries let an item be collected while still listed; dead entries are dropped only by
    /// Clear or Dispose.
    /// </summary>
    private readonly List<WeakReference<IDisposable>> _weakReferences =
        new List<WeakReference<IDisposable>> ();

    private readonly List<IDisposable> _hardReferences =
        new List<IDisposable> ();

    private readonly IDisposer _disposer;

    private readonly bool _useWeakReferencesByDefault;

    public DisposablesCollection (
        IDisposer disposer,
        bool      useWeakReferences = true)
    {
        Guard.NotNull (disposer, nameof (disposer));

        _disposer = disposer;
        _useWeakReferencesByDefault = useWeakReferences;
    }

    public int Count
    {
        get
        {
            // Only weak entries with a live target are counted, so Count can fall without any
            // Remove: 2 strong items plus 3 weak ones, one of them collected, gives 4.
            var count = _hardReferences.Count;

            lock (_weakReferences)
            {
                foreach (var reference in _weakReferences)
                {
                    if (reference.TryGetTarget (out _))
                    {
                        count++;
                    }
                }
            }

            return count;
        }
    }

    public bool IsReadOnly => false;

    public void Add (IDisposable item)
    {
        Add (item, _useWeakReferencesByDefault);
    }

    /// <summary>
    /// The flag picks the list for this item alone and overrides the default given to the
    /// constructor.
    /// </summary>
    public void Add (IDisposable item, bool useWeakReference)
    {
        if (useWeakReference)
        {
            lock (_weakReferences)
            {
                _weakReferences.Add (new WeakReference<IDisposable> (item));
            }
        }
        else
        {
            lock (_hardReferences)
            {
                _hardReferences.Add (item);
            }
        }
    }

    public void Clear ()
    {
        lock (_weakReferences)
        {
            _weakReferences.Clear ();
        }

        lock (_hardReferences)
        {
            _hardReferences.Clear ();
        }
    }

    public bool Contains (IDisposable item)
    {
        lock (_hardReferences)
        {
            // Strong entries are checked first with the list's default equality; weak entries are
            // then compared by Equals against their live targets.
            if (_hardReferences.Contains (item))
            {
                return true;
            }
        }

        lock (_weakReferences)
        {
            foreach (var reference in _weakReferences)
            {
                if (reference.TryGetTarget (out var target) &&
                    Equals (target, item))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public bool Remove (IDisposable item)
    {
        lock (_hardReferences)
        {
            if (_hardReferences.Remove (item))
            {
                return true;
            }
        }

        lock (_weakReferences)
        {
            // An index loop lets the first live match be removed with RemoveAt, and returning at
            // once avoids walking a list that has just changed; later duplicates stay.
            for (var index = 0; index < _weakReferences.Count; index++)
            {
                var reference = _weakReferences[index];

                if (reference.TryGetTarget (out var target) &&
                    Equals (target, item))
                {
                    _weakReferences.RemoveAt (index);
                    return true;
                }
            }
        }

        return false;
    }

    public void CopyTo (IDisposable[] array, int arrayIndex)
    {
        Guard.NotNull (array, nameof (array));

        lock (_hardReferences)
        {
            _hardReferences.CopyTo (array, arrayIndex);
            // Moving the index past the copied strong items makes the live weak targets follow
            // them, so the array needs room for both counts from arrayIndex.
            arrayIndex += _hardReferences.Count;
        }

        lock (_weakReferences)
        {
            foreach (var reference in _weakReferences)
            {
                if (reference.TryGetTarget (out var target))
                {
                    array[arrayIndex++] = target;
                }
            }
        }
    }

    public IEnumerator<IDisposable> GetEnumerator ()
    {
        List<IDisposable> list;

        lock (_hardReferences)
        {
            // A snapshot is built under the locks, so the enumeration sees a fixed list unaffected
            // by later Add or Remove and keeps weak targets alive while it runs.
            list = new List<IDisposable> (_hardReferences);
        }

        lock (_weakReferences)
        {
            foreach (var reference in _weakReferences)
            {
                if (reference.TryGetTarget (out var target))
                {
                    list.Add (target);
                }
            }
        }

        return list.GetEnumerator ();
    }

    System.Collections.IEnumerator
        System.Collections.IEnumerable.GetEnumerator ()
    {
        return GetEnumerator ();
    }

    public void Dispose ()
    {
        lock (_hardReferences)
        {
            foreach (var item in _hardReferences)
            {
                // Items go through the injected disposer rather than their own Dispose, so the
                // disposer decides how each one is disposed.
                _disposer.Dispose (item);
            }

            _hardReferences.Clear ();
        }

        lock (_weakReferences)
        {
            foreach (var reference in _weakReferences)
            {
                if (reference.TryGetTarget (out var target))
                {
                    _disposer.Dispose (target);
                }
            }

            // Clearing both lists after disposal means a second Dispose finds nothing, so no item
            // is handed to the disposer twice.
            _weakReferences.Clear ();
        }
    }
}
