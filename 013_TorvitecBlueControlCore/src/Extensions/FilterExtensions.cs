/*
 * Composes IFilter instances and applies them to items. Union, And and Invert wrap filters in
 * AggregatingFilter or InvertedFilter, while Filter, Matches, First and TryGetFirst run a filter
 * over a sequence. The projecting Filter runs the filter on projected values and maps the kept
 * values back to their inputs through a join. First and TryGetFirst go through OnlyFirstFilter, so
 * at most one match is taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.Core;
using static Torvitec.Core.Linq.Enumerable;

namespace Torvitec.BlueControl.Core.Extensions
{
    public static class FilterExtensions
    {
        public static IFilter<T> Union<T>(this IFilter<T> filter, IFilter<T> other)
        {
            Guard.NotNull(filter, nameof(filter));
            Guard.NotNull(other, nameof(other));

            // Or aggregation keeps every item that passes either filter, with duplicates removed.
            return new AggregatingFilter<T>(AggregationType.Or, filter, other);
        }

        public static IFilter<T> And<T>(this IFilter<T> filter, IFilter<T> other)
        {
            Guard.NotNull(filter, nameof(filter));
            Guard.NotNull(other, nameof(other));

            // The params constructor uses AggregationType.And, so other only sees what filter has
            // already kept.
            return new AggregatingFilter<T>(filter, other);
        }

        public static IFilter<T> Invert<T>(this IFilter<T> filter)
        {
            Guard.NotNull(filter, nameof(filter));

            return new InvertedFilter<T>(filter);
        }

        /// <summary>
        /// Filters inputEnumerable with filter by projecting value first using selector
        /// </summary>
        /// <typeparam name="TProjected">Projected type</typeparam>
        /// <typeparam name="TInput">Input type</typeparam>
        /// <param name="filter">Filter used on projected enumerable</param>
        /// <param name="inputEnumerable">Input enumerable</param>
        /// <param name="selector">Projection selector</param>
        /// <returns>Input enumerable that passes the filtering with the projected objects</returns>
        public static IEnumerable<TInput> Filter<TProjected, TInput>(this IFilter<TProjected> filter, IEnumerable<TInput> inputEnumerable, Func<TInput, TProjected> selector)
        {
            Guard.NotNull(filter, nameof(filter));
            // The input is materialised because it is enumerated twice, once for the projection
            // and once for the join.
            var inputList = Guard.ItemsNotNull(inputEnumerable, nameof(inputEnumerable)).ToList();
            Guard.NotNull(selector, nameof(selector));
            var projected = inputList.Select(selector).ToList();
            var filteredIds = filter.Filter(projected);
            // Join pairs each input with every kept value equal to its projection, in input order.
            // For example, if inputs A and B both project to 5 and 5 is kept, both are returned;
            // if the filter returns 5 twice, each is returned twice.
            return inputList.Join(filteredIds, selector, f => f, (i, f) => i);
        }

        public static bool Matches<T>(this IFilter<T> filter, IEnumerable<T> items)
        {
            Guard.NotNull(filter, nameof(filter));
            Guard.NotNull(items, nameof(items));

            var menus = filter.Filter(items);
            // Any stops at the first kept item, so a lazy filter need not process the rest.
            return menus.Any();
        }
        
        public static IFilter<T> ReturningFirst<T>(this IFilter<T> filter)
        {
            return new OnlyFirstFilter<T>(filter);
        }

        public static T First<T>(this IFilter<T> filter, IEnumerable<T> items)
        {
            // Throws InvalidOperationException when no item passes the filter.
            return filter.ReturningFirst().Filter(items).First();
        }

        public static bool TryGetFirst<T>(this IFilter<T> filter, IEnumerable<T> items, out T first)
        {
            // ToList runs the filter once, so the emptiness check and First read the same result.
            var result = filter.ReturningFirst().Filter(items).ToList();

            if (result.IsEmpty())
            {
                // default(T) is null for reference types and zero for value types, so callers must
                // rely on the return value rather than on first.
                first = default(T);
                return false;
            }

            first = result.First();
            return true;
        }
    }
}
