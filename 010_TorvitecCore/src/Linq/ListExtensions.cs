/*
 * Finds the first index that matches a predicate (-1 if none), and looks up elements with a bounds
 * check.
 */
using System;
using System.Collections.Generic;

namespace Torvitec.Core.Linq {
  public static class ListExtensions {
    public static int IndexOf<T>(this IList<T> list, Predicate<T> filter) {
      Guard.NotNull(list, nameof(list));
      Guard.NotNull(filter, nameof(filter));
      for (var i = 0; i < list.Count; i++)
        if (filter(list[i]))
          return i;
      return -1;
    }

    public static bool TryGetAt<T>(this IList<T> list, int index, out T element) where T : class {
      Guard.NotNull(list, nameof(list));
      // A negative index throws a plain Exception through Guard.That; zero is accepted.
      Guard.That(index >= 0, "Index must be a positive number");

      // Past the end, the method returns false with a null element; a null stored in the list
      // still returns true in the class overload.
      if (index >= list.Count) {
        element = null;
        return false;
      }

      element = list[index];
      return true;
    }

    public static bool TryGetAt<T>(this IList<T> list, int index, out T? element) where T : struct {
      Guard.NotNull(list, nameof(list));
      Guard.That(index >= 0, "Index must be a positive number");

      if (index >= list.Count) {
        element = null;
        return false;
      }

      // The struct overload wraps the value in a nullable so that a miss can report null.
      element = list[index];
      return true;
    }
  }
}
