using System.Collections.Generic;
using Torvitec.Core;
using MvvmCross.ViewModels;

namespace Torvitec.App.Core.Collections
{
    public class SortingObservableCollection<T> : BaseSortedObservableCollection<T>
    {
        private readonly IComparer<T> _comparer;

        public SortingObservableCollection(IComparer<T> comparer)
        {
            Guard.NotNull(comparer, nameof(comparer));
            _comparer = comparer;
        }

        public SortingObservableCollection(IEnumerable<T> items, IComparer<T> comparer)
        {
            Guard.NotNull(comparer, nameof(comparer));
            _comparer = comparer;

            // The comparer must be set before AddRange because inserting calls Compare. Events are
            // suppressed while the initial items are added.
            using (SuppressEvents())
            {
                AddRange(items);
            }
        }

        /// <summary>
        /// Compare the specified x and y.
        /// </summary>
        /// <param name="x">The item to check against another item.</param>
        /// <param name="y">The item to check used as comparison object.</param>
        public override int Compare(T x, T y)
        {
            return _comparer.Compare(x, y);
        }
    }
}
