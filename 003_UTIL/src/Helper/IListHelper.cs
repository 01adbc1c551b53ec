/*
 * Uses any IList as a first-in, first-out queue: add at the end, take from index 0.
 */
using System.Collections.Generic;

namespace UTIL.Helper
{
    public static class IListHelper
    {
        public static void Enqueue<T>(this IList<T> target, T item)
        {
            // Null items or null lists are silently ignored.
            if (item == null || target == null)
            {
                return;
            }

            target.Add(item);
        }

        public static T Dequeue<T>(this IList<T> target)
        {
            if (target == null || target.Count == 0)
            {
                // An empty or null list yields default(T) instead of throwing.
                return default(T);
            }

            var result = target[0];
            target.RemoveAt(0);
            return result;
        }
    }
}
