/*
 * Wraps the byte a menu is shown under, with equality and ordering by that byte. It has no
 * validity check, so 0 is an ordinary number.
 */
using System;
using System.Globalization;

namespace Torvitec.App.Core.BlueConnect.Api.Model
{
    /// <summary>
    /// The number under which a menu is shown to the user; the menu concept maps it to a
    /// <see cref="MenuIndex"/>.
    /// </summary>
    public readonly struct MenuNumber : IEquatable<MenuNumber>, IComparable<MenuNumber>
    {
        public static readonly MenuNumber MOT_OIL = new MenuNumber(19);

        public MenuNumber(byte id)
        {
            Id = id;
        }

        public byte Id { get; }

        /// <summary>
        /// A byte turns into a number implicitly, so a parameter of type MenuNumber accepts 19
        /// directly. Getting the byte back needs an explicit cast, the reverse of MenuIndex.
        /// </summary>
        public static implicit operator MenuNumber(byte id) => new MenuNumber(id);

        public static explicit operator byte(MenuNumber number) => number.Id;

        public static bool operator ==(MenuNumber left, MenuNumber right) => left.Equals(right);

        public static bool operator !=(MenuNumber left, MenuNumber right) => !left.Equals(right);

        public bool Equals(MenuNumber other) => Id == other.Id;

        public override bool Equals(object obj) => obj is MenuNumber other && Equals(other);

        public override int GetHashCode() => Id.GetHashCode();

        public int CompareTo(MenuNumber other) => Id.CompareTo(other.Id);

        public override string ToString() => Id.ToString(CultureInfo.InvariantCulture);
    }
}
