/*
 * Wraps a StringBuilder together with a fixed IFormatProvider, so every AppendFormat call formats
 * with that provider instead of the current culture. Each constructor stores a required non-null
 * provider and builds the inner builder with the matching StringBuilder constructor. The other
 * members forward to the inner builder and, where they change the text, return this so calls can
 * be chained. Only the AppendFormat overloads use the provider; Append, AppendLine, Insert and
 * Replace pass text through unchanged, and writing to Builder directly also bypasses it.
 */
using System;
using System.Text;

namespace Torvitec.Core.Text {
  public class StringBuilderWithFormatProvider {
    /// <summary>
    /// Set once by a constructor and applied to every AppendFormat call.
    /// </summary>
    private readonly IFormatProvider _formatProvider;

    /// <summary>
    /// Exposes the wrapped builder; edits made through it show up in this wrapper's Length, indexer
    /// and ToString.
    /// </summary>
    public StringBuilder Builder { get; }

    public StringBuilderWithFormatProvider(IFormatProvider format) {
      Guard.NotNull(format, nameof(format));
      _formatProvider = format;
      Builder = new StringBuilder();
    }

    public StringBuilderWithFormatProvider(int capacity, IFormatProvider format) {
      Guard.NotNull(format, nameof(format));
      _formatProvider = format;
      Builder = new StringBuilder(capacity);
    }

    /// <summary>
    /// maxCapacity caps how long the text can grow; appending past it throws from StringBuilder.
    /// </summary>
    public StringBuilderWithFormatProvider(int capacity, int maxCapacity, IFormatProvider format) {
      Guard.NotNull(format, nameof(format));
      _formatProvider = format;
      Builder = new StringBuilder(capacity, maxCapacity);
    }

    public StringBuilderWithFormatProvider(string value, IFormatProvider format) {
      Guard.NotNull(format, nameof(format));
      _formatProvider = format;
      Builder = new StringBuilder(value);
    }

    public StringBuilderWithFormatProvider(string value, int capacity, IFormatProvider format) {
      Guard.NotNull(format, nameof(format));
      _formatProvider = format;
      Builder = new StringBuilder(value, capacity);
    }

    public StringBuilderWithFormatProvider(string value, int startIndex, int length, int capacity,
      IFormatProvider format) {
      Guard.NotNull(format, nameof(format));
      _formatProvider = format;
      Builder = new StringBuilder(value, startIndex, length, capacity);
    }

    /// <summary>
    /// Setting Capacity below the current Length throws from StringBuilder.
    /// </summary>
    public int Capacity { get => Builder.Capacity; set => Builder.Capacity = value; }
    public char this[int index] { get => Builder[index]; set => Builder[index] = value; }
    /// <summary>
    /// Setting Length shorter truncates the text; setting it longer pads with '\0' characters.
    /// </summary>
    public int Length { get => Builder.Length; set => Builder.Length = value; }
    public int MaxCapacity => Builder.MaxCapacity;

    public StringBuilderWithFormatProvider Append(string value) {
      Builder.Append(value);
      return this;
    }

    /// <summary>
    /// With a de-DE culture as the provider, AppendFormat("{0}", 1.5) appends "1,5" whatever the
    /// thread culture is.
    /// </summary>
    public StringBuilderWithFormatProvider AppendFormat(string format, object arg0) {
      Builder.AppendFormat(_formatProvider, format, arg0);
      return this;
    }

    public StringBuilderWithFormatProvider AppendFormat(string format, object arg0, object arg1) {
      Builder.AppendFormat(_formatProvider, format, arg0, arg1);
      return this;
    }

    public StringBuilderWithFormatProvider AppendFormat(string format, object arg0, object arg1, object arg2) {
      Builder.AppendFormat(_formatProvider, format, arg0, arg1, arg2);
      return this;
    }

    public StringBuilderWithFormatProvider AppendFormat(string format, params object[] args) {
      Builder.AppendFormat(_formatProvider, format, args);
      return this;
    }

    public StringBuilderWithFormatProvider AppendLine() {
      Builder.AppendLine();
      return this;
    }

    public StringBuilderWithFormatProvider AppendLine(string value) {
      Builder.AppendLine(value);
      return this;
    }

    public StringBuilderWithFormatProvider Clear() {
      Builder.Clear();
      return this;
    }

    public void CopyTo(int sourceIndex, char[] destination, int destinationIndex, int count) {
      Builder.CopyTo(sourceIndex, destination, destinationIndex, count);
    }

    public int EnsureCapacity(int capacity) {
      return Builder.EnsureCapacity(capacity);
    }

    /// <summary>
    /// This overloads object.Equals rather than overriding it, so Equals(object) and GetHashCode
    /// keep reference semantics; a null argument returns false, otherwise the result is
    /// StringBuilder.Equals on the two inner builders.
    /// </summary>
    public bool Equals(StringBuilderWithFormatProvider sb) {
      return sb != null && Builder.Equals(sb.Builder);
    }

    public StringBuilderWithFormatProvider Insert(int index, char value) {
      Builder.Insert(index, value);
      return this;
    }

    public StringBuilderWithFormatProvider Insert(int index, char[] value) {
      Builder.Insert(index, value);
      return this;
    }

    public StringBuilderWithFormatProvider Insert(int index, char[] value, int startIndex, int charCount) {
      Builder.Insert(index, value, startIndex, charCount);
      return this;
    }

    public StringBuilderWithFormatProvider Insert(int index, string value) {
      Builder.Insert(index, value);
      return this;
    }

    /// <summary>
    /// Inserts count copies of value; for example, Insert(0, "ab", 3) on "x" gives "abababx".
    /// </summary>
    public StringBuilderWithFormatProvider Insert(int index, string value, int count) {
      Builder.Insert(index, value, count);
      return this;
    }

    public StringBuilderWithFormatProvider Remove(int startIndex, int length) {
      Builder.Remove(startIndex, length);
      return this;
    }

    public StringBuilderWithFormatProvider Replace(char oldChar, char newChar) {
      Builder.Replace(oldChar, newChar);
      return this;
    }

    /// <summary>
    /// Only characters from startIndex through startIndex + count - 1 are replaced.
    /// </summary>
    public StringBuilderWithFormatProvider Replace(char oldChar, char newChar, int startIndex, int count) {
      Builder.Replace(oldChar, newChar, startIndex, count);
      return this;
    }

    public StringBuilderWithFormatProvider Replace(string oldValue, string newValue) {
      Builder.Replace(oldValue, newValue);
      return this;
    }

    public StringBuilderWithFormatProvider Replace(string oldValue, string newValue, int startIndex, int count) {
      Builder.Replace(oldValue, newValue, startIndex, count);
      return this;
    }

    public override string ToString() {
      return Builder.ToString();
    }

    public string ToString(int startIndex, int length) {
      return Builder.ToString(startIndex, length);
    }
  }
}
