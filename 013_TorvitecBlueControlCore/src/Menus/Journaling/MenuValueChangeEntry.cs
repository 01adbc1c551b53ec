/*
 * Immutable journal entry recording that a menu was set to a value with a given origin. Index and
 * Value come from the wrapped MenuValue. WithOrigin returns a copy with another origin, which the
 * journal uses when it validates or reverts entries.
 */
using System;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.Core;
using Torvitec.App.Core.BlueConnect.Api.Model;
using MenuValue = Torvitec.App.Core.BlueConnect.Api.Model.MenuValue;

namespace Torvitec.BlueControl.Core.Menus.Journaling
{
    public sealed class MenuValueChangeEntry : IMenuValueJournalEntry,
                                               IEquatable<MenuValueChangeEntry>
    {
        public MenuValue MenuValue { get; }
        public ValueOrigin Origin { get; }

        public MenuIndex Index => MenuValue.Index;
        public short Value => MenuValue.Value;

        public MenuValueChangeEntry(MenuValue menuValue, ValueOrigin origin)
        {
            MenuValue = menuValue;
            Origin = origin;
        }

        public IMenuJournalEntry WithOrigin(ValueOrigin origin)
        {
            // Returns a new entry and leaves this one unchanged, so history already in the journal
            // stays as recorded.
            return new MenuValueChangeEntry(MenuValue, origin);
        }

        public override string ToString() => $"{Origin} change of {Index} to {Value}";

        /// <summary>
        /// Combines the origin times 397 with the value hash, matching Equals, which compares both
        /// of them.
        /// </summary>
        public override Int32 GetHashCode() => unchecked((Int32) Origin * 397 ^ MenuValue.GetHashCode());

        public Boolean Equals(MenuValueChangeEntry other)
        {
            return !(other is null)
                && Origin == other.Origin
                && MenuValue.Equals(other.MenuValue);
        }

        public Boolean EqualsBesidesOrigin(IMenuJournalEntry other)
        {
            // Matches only another change entry with an equal MenuValue, whatever its origin; a
            // marked entry with the same value does not match.
            return other is MenuValueChangeEntry entry
                && Index == other.Index
                && MenuValue.Equals(entry.MenuValue);
        }

        public override Boolean Equals(Object obj)
        {
            return obj is MenuValueChangeEntry other && Equals(other);
        }

        public static Boolean operator==(MenuValueChangeEntry a, MenuValueChangeEntry b)
        {
            return Equals(a, b);
        }

        public static Boolean operator!=(MenuValueChangeEntry a, MenuValueChangeEntry b)
        {
            return !Equals(a, b);
        }
    }
}
