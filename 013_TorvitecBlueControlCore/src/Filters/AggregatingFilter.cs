/*
 * Combines several filters into one, holding them in the HashSet the class itself derives from, so
 * adding the same filter twice has no effect. And chains each filter over the previous one's
 * output; Or runs every filter on the original items and merges their results without duplicates.
 * ToString renders the expression, putting nested aggregations in parentheses.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Torvitec.Core;
using static Torvitec.Core.Linq.Enumerable;

namespace Torvitec.BlueControl.Core.Filters
{
    public class AggregatingFilter<T> : HashSet<IFilter<T>>, IFilter<T>
    {
        private readonly AggregationType _aggregationType;

        public AggregatingFilter() : this(AggregationType.And)
        {
        }

        public AggregatingFilter(AggregationType aggregationType)
        {
            this._aggregationType = aggregationType;
        }

        /// <summary>
        /// Without an explicit aggregation type, the filters are combined with And.
        /// </summary>
        public AggregatingFilter(params IFilter<T>[] filters) : this(AggregationType.And, filters)
        {
        }

        public AggregatingFilter(AggregationType aggregationType, params IFilter<T>[] filters) :
            base(filters)
        {
            // This check runs after base(filters) has copied the array, so a null array already
            // fails in the HashSet constructor.
            Guard.ItemsNotNull(filters, nameof(filters));
            this._aggregationType = aggregationType;
        }

        public IEnumerable<T> Filter(IEnumerable<T> items)
        {
            Guard.ItemsNotNull(items, nameof(items));
            // HashSet gives no guaranteed order, so with And, order-sensitive filters such as
            // OnlyFirstFilter or SortingFilter may run in any position.
            return _aggregationType == AggregationType.And
                ? FilterAsChain(items)
                : FilterAsUnion(items);
        }

        private IEnumerable<T> FilterAsChain(IEnumerable<T> items)
        {
            foreach (var filter in this)
            {
                // Each filter receives the previous output, so lazy filters stack into one
                // pipeline that runs on enumeration. With no filters, the input is returned
                // unchanged.
                items = filter.Filter(items);
            }

            return items;
        }

        private IEnumerable<T> FilterAsUnion(IEnumerable<T> items)
        {
            // Every filter sees the full input, which may be enumerated once per filter. Distinct
            // uses default equality and keeps the first-seen order. With no filters, the result is
            // empty.
            return this.SelectMany(f => f.Filter(items)).Distinct();
        }

        public override string ToString()
        {
            var aggregation = this._aggregationType == AggregationType.And ? " AND " : " OR ";

            // Joins the filters with AND or OR, for example "A AND (B OR C)" when the second
            // filter is itself an aggregation.
            return this.Aggregate(
                    new StringBuilder(),
                    (b, filter) =>
                    {
                        if (b.Length > 0)
                        {
                            b.Append(aggregation);
                        }

                        if (IsAggregatingFilter(filter))
                        {
                            return b.Append("(").Append(filter).Append(")");
                        }

                        return b.Append(filter);
                    })
               .ToString();
        }

        private static bool IsAggregatingFilter(IFilter<T> filter)
        {
            var type = filter.GetType();
            // Matches only instances of AggregatingFilter itself; a subclass has a different
            // generic definition or none, so it is not put in parentheses.
            return type.IsConstructedGenericType && type.GetGenericTypeDefinition() == typeof(AggregatingFilter<>);
        }
    }
}
