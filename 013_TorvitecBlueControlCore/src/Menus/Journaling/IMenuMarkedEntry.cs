/*
 * Decides which menu journal entries are transferred, and defines two immutable entries that
 * record a menu index and the origin of the action, one for marking and one for removal. Each
 * entry compares and hashes by origin and index. WithOrigin copies an entry with a new origin.
 * EqualsBesidesOrigin matches entries of the same class at the same index, whatever their origin.
 * ShouldBeTransferred accepts only value change, marked and value-marked entries, so removal
 * entries are never transferred.
 */
using System;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Menus.Data;

namespace Torvitec.BlueControl.Core.Menus.Journaling
{
    /// <summary>
    /// ShouldBeTransferred needs both a matching entry type and a System or UserInitiated origin,
    /// so a MenuMarkedEntry with any other origin is rejected.
    /// </summary>
    public static class IMenuValueJournalEntryExtensions
    {
        /// <summary>
        /// Indicates whether an entry is relevant for transferring or to
        /// simulate communcation between a device and Demo.
        /// </summary>
        public static bool ShouldBeTransferred(this IMenuJournalEntry entry)
        {
            // Careful! Avoid "ValueOrigin.Initial"
            return (entry is MenuValueChangeEntry
                    || entry is MenuMarkedEntry || entry is MenuValueMarkedEntry)
                && (entry.Origin == ValueOrigin.System
                    || entry.Origin == ValueOrigin.UserInitiated);
        }
    }

    /// <summary>
    /// A journal entry that marks a menu, with or without a value.
    /// </summary>
    public interface IMenuMarkedEntry : IMenuJournalEntry
    {
    }

    /// <summary>
    /// Immutable: the only way to change its origin is WithOrigin, which returns a new instance.
    /// </summary>
    public sealed class MenuMarkedEntry
        : IMenuMarkedEntry, IMenuJournalEntry, IEquatable<MenuMarkedEntry>
    {
        public ValueOrigin Origin { get; }

        public MenuIndex Index { get; }

        public MenuMarkedEntry(MenuIndex index, ValueOrigin origin)
        {
            Index = index;
            Origin = origin;
        }

        public IMenuJournalEntry WithOrigin(ValueOrigin origin)
        {
            return new MenuMarkedEntry(Index, origin);
        }

        public override string ToString()
        {
            return $"{Origin} marking of {Index}";
        }

        public override int GetHashCode()
        {
            // Unchecked lets the multiplication wrap on overflow instead of throwing in a checked
            // context.
            unchecked
            {
                var hashCode = (int) Origin;
                // Mixes origin and index: an origin whose underlying value is 2 gives 796 XOR the
                // index hash, so equal entries, which share both fields, hash alike.
                hashCode = (hashCode * 398) ^ Index.GetHashCode();
                return hashCode;
            }
        }

        public bool Equals(MenuMarkedEntry other)
        {
            return !ReferenceEquals(other, null)
                && Origin == other.Origin && Index == other.Index;
        }

        public bool EqualsBesidesOrigin(IMenuJournalEntry other)
        {
            // Null or another entry class fails the type test, so a removal entry never matches a
            // marking of the same index.
            return other is MenuMarkedEntry
                && Index == other.Index;
        }

        public override bool Equals(object obj)
        {
            var other = obj as MenuMarkedEntry;
            // The as-cast yields null for other types, so comparing with a MenuRemovalEntry or
            // with null returns false.
            return !ReferenceEquals(other, null) && Equals(other);
        }

        public static bool operator ==(MenuMarkedEntry a, MenuMarkedEntry b)
        {
            // Two nulls are equal and a null and a non-null are not; otherwise value equality
            // decides.
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(MenuMarkedEntry a, MenuMarkedEntry b)
        {
            return !(a == b);
        }
    }

    /// <summary>
    /// Same shape and equality rules as MenuMarkedEntry, but it does not implement
    /// IMenuMarkedEntry.
    /// </summary>
    public sealed class MenuRemovalEntry
        : IMenuJournalEntry, IEquatable<MenuRemovalEntry>
    {
        public ValueOrigin Origin { get; }

        public MenuIndex Index { get; }

        public MenuRemovalEntry(MenuIndex index, ValueOrigin origin)
        {
            Index = index;
            Origin = origin;
        }

        public IMenuJournalEntry WithOrigin(ValueOrigin origin)
        {
            return new MenuRemovalEntry(Index, origin);
        }

        public override string ToString()
        {
            return $"{Origin} removal of {Index}";
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (int) Origin;
                hashCode = (hashCode * 398) ^ Index.GetHashCode();
                return hashCode;
            }
        }

        public bool Equals(MenuRemovalEntry other)
        {
            return !ReferenceEquals(other, null)
                && Origin == other.Origin && Index == other.Index;
        }

        public bool EqualsBesidesOrigin(IMenuJournalEntry other)
        {
            return other is MenuRemovalEntry
                && Index == other.Index;
        }

        public override bool Equals(object obj)
        {
            var other = obj as MenuRemovalEntry;
            return !ReferenceEquals(other, null) && Equals(other);
        }

        public static bool operator ==(MenuRemovalEntry a, MenuRemovalEntry b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(MenuRemovalEntry a, MenuRemovalEntry b)
        {
            return !(a == b);
        }
    }
}
