using System;
using System.Collections.Generic;

namespace Torvitec.App.Core.Collections
{
    public class SortedObservableCollection<T> : BaseSortedObservableCollection<T> where T : IComparable<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SortedObservableCollection{T}"/> class.
        /// </summary>
        public SortedObservableCollection()
            : base()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SortedObservableCollection{T}"/> class.
        /// </summary>
        /// <param name="items">The collection of items to add initially.</param>
        public SortedObservableCollection(IEnumerable<T> items)
            : base(items)
        { }

        /// <summary>
        /// Defines the sorting direction. Can be specified if you need to toogle the sorting directions
        /// via some user interaction for example.
        /// </summary>
        /// <value>The type of the sorting.</value>
        public SortingDirection SortingType { get; set; }

        /// <summary>
        /// Compare the specified x and y.
        /// </summary>
        /// <param name="x">The item to check against another item.</param>
        /// <param name="y">The item to check used as comparison object.</param>
        public override int Compare(T x, T y)
        {
            // Descending order swaps the operands instead of negating the result. Changing
            // SortingType does not re-sort existing items; only later comparisons use it.
            if(SortingType == SortingDirection.Ascending)
                return x.CompareTo(y);
            return y.CompareTo(x);
        }
    }
}
