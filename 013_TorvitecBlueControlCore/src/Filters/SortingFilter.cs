/*
 * Runs an inner filter and returns its results as a list sorted with the given comparer.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Filters
{
    public class SortingFilter<T> : IFilter<T>
    {
        private readonly IFilter<T> _innerFilter;
        private readonly IComparer<T> _comparer;

        public SortingFilter(IFilter<T> innerFilter, IComparer<T> comparer)
        {
            Guard.NotNull(innerFilter, nameof(innerFilter));
            Guard.NotNull(comparer, nameof(comparer));

            this._comparer = comparer;
            this._innerFilter = innerFilter;
        }

        public IEnumerable<T> Filter(IEnumerable<T> items)
        {
            List<T> filteredMenus = _innerFilter.Filter(items).ToList();

            // The inner result is materialised first, so this filter runs eagerly. List.Sort is
            // unstable, so items the comparer treats as equal may change their relative order.
            filteredMenus.Sort(_comparer);
            return filteredMenus;
        }

        public override string ToString()
        {
            return $"Filtering with {_innerFilter}, then sorting with {_comparer}";
        }
    }
}
