/*
 * Wraps a filter and passes on at most its first result.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Filters
{
    public class OnlyFirstFilter<T> : IFilter<T>
    {
        private readonly IFilter<T> _filter;

        public OnlyFirstFilter(IFilter<T> filter)
        {
            Guard.NotNull(filter, nameof(filter));
            _filter = filter;
        }

        public IEnumerable<T> Filter(IEnumerable<T> items)
        {
            // Take(1) is lazy, so a lazy inner filter can stop after the first match; an empty
            // result stays empty.
            return _filter.Filter(items).Take(1);
        }

        public override string ToString()
        {
            return "Only first";
        }
    }
}
