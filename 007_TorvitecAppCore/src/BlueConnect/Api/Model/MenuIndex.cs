/*
 * Wraps the byte under which a device stores a menu value, with value equality, ordering by that
 * byte and a few named indices.
 */
using System;
using System.Globalization;

namespace Torvitec.App.Core.BlueConnect.Api.Model
{
    /// <summary>
    /// The index (menu group number) under which a device stores a menu's value. Index 0 is no
    /// menu.
    /// </summary>
    public readonly struct MenuIndex : IEquatable<MenuIndex>, IComparable<MenuIndex>
    {
        /// <summary>
        /// These are fixed indices; any other byte is wrapped through the constructor or the
        /// explicit cast.
        /// </summary>
        public static readonly MenuIndex Time = new MenuIndex(1);
        public static readonly MenuIndex Year = new MenuIndex(2);
        public static readonly MenuIndex Date = new MenuIndex(3);
        public static readonly MenuIndex GateType = new MenuIndex(4);
        public static readonly MenuIndex HalfOpenPosition = new MenuIndex(36);
        public static readonly MenuIndex PartialOpenPosition = new MenuIndex(37);
        public static readonly MenuIndex VentilationPosition = new MenuIndex(38);
        public static readonly MenuIndex PedestrianPosition = new MenuIndex(39);
        public static readonly MenuIndex Cycles = new MenuIndex(51);

        public MenuIndex(byte id)
        {
            Id = id;
        }

        public byte Id { get; }

        /// <summary>
        /// default(MenuIndex) also has Id 0, so an unset index, and any MenuValue built from it,
        /// both report invalid.
        /// </summary>
        public bool IsValid => Id != 0;

        public static explicit operator MenuIndex(byte id) => new MenuIndex(id);

        /// <summary>
        /// Conversion to byte is implicit, so an index passes wherever a byte is expected, while a
        /// byte becomes an index only through an explicit cast. MenuNumber converts the opposite
        /// way.
        /// </summary>
        public static implicit operator byte(MenuIndex index) => index.Id;

        public static bool operator ==(MenuIndex left, MenuIndex right) => left.Equals(right);

        public static bool operator !=(MenuIndex left, MenuIndex right) => !left.Equals(right);

        public bool Equals(MenuIndex other) => Id == other.Id;

        public override bool Equals(object obj) => obj is MenuIndex other && Equals(other);

        public override int GetHashCode() => Id.GetHashCode();

        public int CompareTo(MenuIndex other) => Id.CompareTo(other.Id);

        public override string ToString() => Id.ToString(CultureInfo.InvariantCulture);
    }
}
