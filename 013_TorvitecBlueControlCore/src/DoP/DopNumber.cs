/*
 * Wraps a DoP number string with a validity flag fixed at construction by DopNumberFormat. It
 * converts implicitly to and from string and compares by the wrapped text.
 */
using System;
using Torvitec.Core.Linq;

namespace Torvitec.BlueControl.Core.DoP
{
    public sealed class DopNumber: IEquatable<DopNumber>
    {
        public DopNumber(string value)
        {
            Value = value;
            IsValid = DopNumberFormat.Validate(Value);
        }

        private DopNumber(): this(string.Empty)
        {
        }

        public static DopNumber Normalized(string dopNumber) => DopNumberFormat.Normalize(dopNumber);

        public DopNumber Normalized() => Normalized(this);

        public static implicit operator DopNumber(string dopNumber) => new DopNumber(dopNumber);

        /// <summary>
        /// A null DopNumber converts to a null string rather than throwing.
        /// </summary>
        public static implicit operator string(DopNumber dopNumber) => dopNumber?.Value;

        public override string ToString() => Value ?? string.Empty;

        /// <summary>
        /// Returns a new instance on each access, wrapping an empty string.
        /// </summary>
        public static DopNumber Empty => new DopNumber();

        public  string WithoutSeparator => Value?.Replace("-", string.Empty);

        public string Value { get; }

        public bool IsValid { get; }

        public bool HasValue => !Value.IsNullOrEmpty();

        #region Equals

        public bool Equals(DopNumber other) => Equals(Value, other?.Value);

        public override bool Equals(object obj) => obj is DopNumber other && Equals(other);

        public override int GetHashCode() => Value?.GetHashCode() ?? 0;

        /// <summary>
        /// Compares the wrapped values, so two null references, or a null reference and an instance
        /// wrapping null, count as equal.
        /// </summary>
        public static bool operator ==(DopNumber left, DopNumber right) => Equals(left?.Value, right?.Value);

        public static bool operator !=(DopNumber left, DopNumber right) => !Equals(left?.Value, right?.Value);

        #endregion
    }
}
