/*
 * Materialises a sequence into a sorted dictionary or a hash set. The dictionary overloads first
 * build a plain Dictionary and then copy it into a SortedDictionary, which orders entries by the
 * key type's default comparer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torvitec.BlueControl.Core.Extensions
{
    public static class EnumerableExtension
    {
        public static SortedDictionary<TKey, TValue> ToSortedDictionary<TKey, TValue>(this IEnumerable<TValue> enumerable, Func<TValue, TKey> keySelector)
        {
            // ToDictionary throws on a duplicate or null key before any sorting happens, so every
            // key produced by the selector must be unique and non-null.
            return new SortedDictionary<TKey, TValue>(enumerable.ToDictionary(keySelector));
        }

        public static SortedDictionary<TKey, TValue> ToSortedDictionary<TInput, TKey, TValue>(this IEnumerable<TInput> enumerable, Func<TInput, TKey> keySelector, Func<TInput, TValue> elementSelector)
        {
            return new SortedDictionary<TKey, TValue>(enumerable.ToDictionary(keySelector, elementSelector));
        }

        public static HashSet<TInput> ToHashSet<TInput>(this IEnumerable<TInput> enumerable)
        {
            return new HashSet<TInput>(enumerable);
        }
    }
}
