/*
 * Keeps the items the wrapped filter rejects, by removing its output from the input.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Filters
{
    public class InvertedFilter<T> : IFilter<T>
    {
        private readonly IFilter<T> _filterToInvert;

        public InvertedFilter(IFilter<T> filterToInvert)
        {
            Guard.NotNull(filterToInvert, nameof(filterToInvert));
            _filterToInvert = filterToInvert;
        }

        public IEnumerable<T> Filter(IEnumerable<T> items)
        {
            Guard.ItemsNotNull(items, nameof(items));
            var filteredItems = _filterToInvert.Filter(items);
            // Except is set-based: duplicates in the input collapse to one, and every item equal
            // to a kept one is removed. For example, [a, a, b, c] with a kept gives [b, c].
            return items.Except(filteredItems);
        }

        public override string ToString()
        {
            return $"not {_filterToInvert}";
        }
    }
}
