/*
 * Extension helpers over sequences and collections; WhereNotNull and Except are lazy iterators,
 * while Each, ToReadOnlyList, AddRange and Iterate act at once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Torvitec.Core.Linq {
  public static class Enumerable {
    public static IEnumerable<TSource> WhereNotNull<TSource>(this IEnumerable<TSource> source) where TSource : class {
      Guard.NotNull(source, nameof(source));

      foreach (var s in source)
        if (s != null)
          yield return s;
    }

    /// <summary>
    /// Runs the action on every element right away and returns a new list of them, so this call
    /// enumerates a lazy source exactly once.
    /// </summary>
    public static IEnumerable<TSource> Each<TSource>(this IEnumerable<TSource> source, Action<TSource> method) {
      var l = new List<TSource>();
      Guard.NotNull(source, nameof(source));
      Guard.NotNull(method, nameof(method));

      foreach (var s in source) {
        method(s);
        l.Add(s);
      }

      return l;
    }

    public static IReadOnlyList<T> ToReadOnlyList<T>(this IEnumerable<T> source) {
      Guard.NotNull(source, nameof(source));

      // A List<T> or an array already passes this check and is returned as is, so later changes to
      // it show through.
      if (source is IReadOnlyList<T> readonlyList)
        return readonlyList;

      // ReadOnlyCollection wraps the list without copying and so reflects later changes; any other
      // sequence is copied first.
      if (source is IList<T> list)
        return new ReadOnlyCollection<T>(list);

      return new ReadOnlyCollection<T>(new List<T>(source));
    }

    public static void AddRange<T>(this ICollection<T> target, IEnumerable<T> additionalItems) {
      Guard.NotNull(target, nameof(target));
      Guard.NotNull(additionalItems, nameof(additionalItems));

      // A List<T> takes its own bulk path; any other collection gets one Add per item.
      if (target is List<T> list) {
        list.AddRange(additionalItems);
        return;
      }

      foreach (var item in additionalItems) target.Add(item);
    }

    /// <summary>
    /// Enumerates to the end only for the side effects of producing each element.
    /// </summary>
    public static void Iterate<T>(this IEnumerable<T> source) {
      Guard.NotNull(source, nameof(source));

      // It is kind of natural to iterate such things
      // ReSharper disable once UnusedVariable
      foreach (var _ in source) { }
    }

    public static bool IsNullOrEmpty<T>(this IEnumerable<T> source) {
      return source == null || !source.Any();
    }

    public static bool IsEmpty<T>(this IEnumerable<T> source) {
      if (source == null) return true;

      return !source.Any();
    }

    /// <summary>
    /// Drops every element equal to exceptItem under the default comparer; for example, {1, 2, 1,
    /// 3} with 1 yields 2, 3.
    /// </summary>
    public static IEnumerable<T> Except<T>(this IEnumerable<T> source, T exceptItem) {
      Guard.NotNull(source, nameof(source));

      foreach (var item in source)
        if (!EqualityComparer<T>.Default.Equals(item, exceptItem))
          yield return item;
    }
  }
}
