/*
 * Argument checks that throw when a condition fails. NotNull, ItemsNotNull, NotNullOrWhiteSpace
 * and both NotEmpty overloads reject a blank parameter name with ArgumentNullException. The That
 * overloads build an exception of the requested type by reflection with Activator.CreateInstance,
 * so T needs a public constructor that matches the given arguments.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace Torvitec.Core {
  public static class Guard {
    /// <summary>
    ///     Checks the given value to not be null, throws ArgumentNullException otherwise
    /// </summary>
    [DebuggerStepThrough]
    public static void NotNull(this object instance, string name, string message = null) {
      // A non-null value returns before the name is looked at, so a blank name only comes up when
      // the check fails.
      if (instance != null)
        return;
      if (string.IsNullOrWhiteSpace(name))
        throw new ArgumentNullException(nameof(name));
      if (string.IsNullOrWhiteSpace(message))
        throw new ArgumentNullException(name);
      throw new ArgumentNullException(name, message);
    }

    /// <summary>
    ///     Checks each item of the given enumerable to not be null, throws ArgumentNullException otherwise
    /// </summary>
    [DebuggerStepThrough]
    public static IEnumerable<T> ItemsNotNull<T>(IEnumerable<T> itemCollection, string name) {
      // Because this is an iterator, these checks and the item checks run only as the result is
      // enumerated; for {a, null} it yields a and then throws with "Element at index 1 is null."
      if (itemCollection == null)
        throw new ArgumentNullException(nameof(itemCollection));
      if (string.IsNullOrWhiteSpace(name))
        throw new ArgumentNullException(nameof(name));
      var index = 0;
      foreach (var item in itemCollection) {
        if (item == null)
          throw new ArgumentNullException(name, $"Element at index {index} is null.");
        yield return item;
        index++;
      }
    }


    [DebuggerStepThrough]
    public static void NotNullOrWhiteSpace(string instance,
      string name,
      string message = "Value cannot be a whitespace string") {
      // The name and the message are validated before the value; a null value gives
      // ArgumentNullException, a blank one gives ArgumentException with the message.
      if (string.IsNullOrWhiteSpace(name))
        throw new ArgumentNullException(nameof(name));
      if (string.IsNullOrWhiteSpace(message))
        throw new ArgumentNullException(nameof(message));
      if (instance == null)
        throw new ArgumentNullException(name);

      if (string.IsNullOrWhiteSpace(instance))
        throw new ArgumentException(message, name);
    }

    [DebuggerStepThrough]
    public static void That(bool assertion, string message = null) {
      // On failure this throws a plain Exception that carries the message.
      That<Exception>(assertion, message);
    }

    [DebuggerStepThrough]
    public static void That<T>(bool assertion, string message)
      where T : Exception {
      // The message is wrapped in an array so the params overload passes it as the single
      // constructor argument.
      That<T>(assertion, new object[] { message });
    }

    [DebuggerStepThrough]
    public static void That<T>(bool assertion, params object[] exceptionCtrArgs)
      where T : Exception {
      // The exception is created only on failure; Activator picks the constructor of T that
      // matches the argument list.
      if (!assertion)
        throw (T)Activator.CreateInstance(typeof(T), exceptionCtrArgs);
    }


    public static void NotEmpty(Guid id, string name) {
      if (string.IsNullOrWhiteSpace(name))
        throw new ArgumentNullException(nameof(name));

      if (id.Equals(Guid.Empty))
        throw new ArgumentException("The given guid is empty", name);
    }

    public static void NotEmpty(string value, string name) {
      // Only zero length fails; a whitespace-only string such as "  " passes.
      NotNull(value, name);

      if (string.IsNullOrWhiteSpace(name))
        throw new ArgumentNullException(nameof(name));

      if (value.Length == 0)
        throw new ArgumentException("The given string is empty", name);
    }

    public static void ValueExists<TEnum>(TEnum value)
      where TEnum : struct, IConvertible {
      var cl = typeof(TEnum);

      if (!cl.IsEnum) throw new ArgumentException("The type TEnum is no enumerated type");

      // Only declared values pass; with members 0 and 1, the value (E)3 throws because no member
      // equals 3.
      if (Array.IndexOf(Enum.GetValues(cl), value) == -1)
        throw new ArgumentException($"The value {value} is no valid value of enum type {nameof(TEnum)}");
    }

    public static void InRange<T>(T value, string name, T lowerBounds, T upperBounds,
      bool inclusiveLowerBounds = true, bool inclusiveUpperBounds = true) where T : IComparable<T> {
      // Example: value 5 with bounds 1 and 5 passes when the upper bound is inclusive but fails
      // when it is exclusive; the lower bound is checked first, so when both fail the message says
      // below.
      var lowerBoundsOk = inclusiveLowerBounds ? value.CompareTo(lowerBounds) >= 0 : value.CompareTo(lowerBounds) > 0;
      var upperBoundsOk = inclusiveUpperBounds ? value.CompareTo(upperBounds) <= 0 : value.CompareTo(upperBounds) < 0;

      if (!lowerBoundsOk) {
        var range = DescribeRange(lowerBounds, upperBounds, inclusiveLowerBounds, inclusiveUpperBounds);
        throw new ArgumentOutOfRangeException(name, value, "The given value is below the valid range " + range);
      }

      if (!upperBoundsOk) {
        var range = DescribeRange(lowerBounds, upperBounds, inclusiveLowerBounds, inclusiveUpperBounds);
        throw new ArgumentOutOfRangeException(name, value, "The given value is above the valid range " + range);
      }
    }


    private static string DescribeRange<T>(T lowerBounds, T upperBounds, bool inclusiveLowerBounds,
      bool inclusiveUpperBounds) {
      // Formats with the invariant culture, for example "from 1 (inclusive) to 5 (exclusive)".
      return string.Format(CultureInfo.InvariantCulture, "from {0} ({1}) to {2} ({3})", lowerBounds,
        inclusiveLowerBounds ? "inclusive" : "exclusive", upperBounds,
        inclusiveUpperBounds ? "inclusive" : "exclusive");
    }
  }
}
