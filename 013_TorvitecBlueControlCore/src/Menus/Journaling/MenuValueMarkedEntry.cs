/*
 * Immutable journal entry marking a specific menu value. It has the same shape as
 * MenuValueChangeEntry but implements IMenuMarkedEntry, so the journal applies its marked-entry
 * rules to it. The journal's visiting storage tracks these entries by MenuValue rather than by
 * index, so several marks on one index with different values each stay among the latest changes.
 */
using System;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.Core;
using MenuValue = Torvitec.App.Core.BlueConnect.Api.Model.MenuValue;

namespace Torvitec.BlueControl.Core.Menus.Journaling
{
    public sealed class MenuValueMarkedEntry : IMenuValueJournalEntry,
                                               IMenuMarkedEntry,
                                               IEquatable<MenuValueMarkedEntry>
    {
        public MenuValue MenuValue { get; }
        public ValueOrigin Origin { get; }

        public MenuIndex Index => MenuValue.Index;
        public short Value => MenuValue.Value;

        public MenuValueMarkedEntry(MenuValue menuValue, ValueOrigin origin)
        {
            MenuValue = menuValue;
            Origin = origin;
        }

        public IMenuJournalEntry WithOrigin(ValueOrigin origin)
        {
            // Returns a new entry and leaves this one unchanged; the journal uses it to re-record
            // a mark as Validated.
            return new MenuValueMarkedEntry(MenuValue, origin);
        }

        public override string ToString() => $"{Origin} mark of {Index} to {Value}";

        /// <summary>
        /// Combines the origin times 397 with the value hash, consistent with Equals comparing
        /// both.
        /// </summary>
        public override Int32 GetHashCode() => unchecked((Int32) Origin * 397 ^ MenuValue.GetHashCode());

        public Boolean Equals(MenuValueMarkedEntry other)
        {
            return !(other is null)
                && Origin == other.Origin
                && MenuValue.Equals(other.MenuValue);
        }

        public Boolean EqualsBesidesOrigin(IMenuJournalEntry other)
        {
            // Matches only another marked-value entry with an equal MenuValue, whatever its
            // origin; the journal uses this to detect a repeated mark.
            return other is MenuValueMarkedEntry entry
                && Index == other.Index
                && MenuValue.Equals(entry.MenuValue);
        }

        public override Boolean Equals(Object obj)
        {
            return obj is MenuValueMarkedEntry other && Equals(other);
        }

        /// <summary>
        /// The static Object.Equals handles null operands before it calls the Equals override.
        /// </summary>
        public static Boolean operator==(MenuValueMarkedEntry a, MenuValueMarkedEntry b)
        {
            return Equals(a, b);
        }

        public static Boolean operator!=(MenuValueMarkedEntry a, MenuValueMarkedEntry b)
        {
            return !Equals(a, b);
        }
    }
}
