/*
 * Pairs a menu index with its short value; equality, hashing and the text form all use both parts.
 */
using System;
using System.Globalization;

namespace Torvitec.App.Core.BlueConnect.Api.Model
{
    /// <summary>
    /// The value of one menu; the default instance names no menu and is not valid.
    /// </summary>
    public readonly struct MenuValue : IEquatable<MenuValue>
    {
        public MenuValue(MenuIndex index, short value)
        {
            Index = index;
            Value = value;
        }

        public MenuIndex Index { get; }

        public short Value { get; }

        /// <summary>
        /// Validity depends on the index alone, so a value of 0 at index 36 is valid while any
        /// value at index 0 is not.
        /// </summary>
        public bool IsValid => Index.IsValid;

        /// <summary>
        /// Allows var (index, value) = menuValue.
        /// </summary>
        public void Deconstruct(out MenuIndex index, out short value)
        {
            index = Index;
            value = Value;
        }

        public static bool operator ==(MenuValue left, MenuValue right) => left.Equals(right);

        public static bool operator !=(MenuValue left, MenuValue right) => !left.Equals(right);

        public bool Equals(MenuValue other) => Index == other.Index && Value == other.Value;

        public override bool Equals(object obj) => obj is MenuValue other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(Index, Value);

        /// <summary>
        /// Index 36 holding 120 prints as "36=120", with both numbers in invariant culture.
        /// </summary>
        public override string ToString() => $"{Index}={Value.ToString(CultureInfo.InvariantCulture)}";
    }
}
