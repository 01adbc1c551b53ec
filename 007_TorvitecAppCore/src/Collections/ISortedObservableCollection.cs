/*
 * Collection that reports changes through INotifyCollectionChanged and adds index access, removal
 * by index, and re-sorting with a caller-supplied comparer.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Torvitec.App.Core.Collections
{
    public interface ISortedObservableCollection<T> : ICollection<T>, INotifyCollectionChanged
    {
        new T this[int index] { get; }
        new int IndexOf(T item);
        void RemoveAt(int index);
        void Resort(IComparer<T> comparer);
        new void Add(T item);
    }
}
