/*
 * Feed entry for a change of a menu value, holding its title, the menu number as text and the old
 * and new sides; its EventType is always MenuHistory. Equality requires all five parts to match,
 * comparing strings ordinally, so two loads of the same change compare equal. The hash combines
 * the same parts so it agrees with equality.
 */
using System;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.App.Core.Models;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.Core;
using MenuNumber = Torvitec.App.Core.BlueConnect.Api.Model.MenuNumber;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels {

    public class MenuHistoryEventViewModel : EventViewModel, ITitled, IEquatable<MenuHistoryEventViewModel> {
        public MenuHistoryEventViewModel(string title, MenuHistoryChangeViewModel oldValue, MenuHistoryChangeViewModel newValue, MenuNumber menuNumber, DateTimeOffset timestamp)
            : base(timestamp) {
            Guard.NotNull(title, nameof(title));
            Guard.NotNull(oldValue, nameof(oldValue));
            Guard.NotNull(newValue, nameof(newValue));

            Title = title;
            OldValue = oldValue;
            NewValue = newValue;
            // The number is stored as text, and equality, hashing and ToString all use that text
            // form.
            MenuNumber = menuNumber.ToString();
        }

        public override EventType EventType => EventType.MenuHistory;
        public string Title { get; }
        public MenuHistoryChangeViewModel OldValue { get; }
        public MenuHistoryChangeViewModel NewValue { get; }
        public string MenuNumber { get; }

        public override string ToString() {
            // Debug line showing the menu number and the old and new representations.
            return base.ToString() + " " + MenuNumber + ": " + OldValue.ValueRepresentation + " → " + NewValue.ValueRepresentation;
        }

        /// <inheritdoc />
        public bool Equals(MenuHistoryEventViewModel other) {
            if (other is null) return false;
            return OldValue.Equals(other.OldValue) && NewValue.Equals(other.NewValue) && MenuNumber.Equals(other.MenuNumber, StringComparison.Ordinal) && Timestamp.Equals(other.Timestamp) && Title.Equals(other.Title, StringComparison.Ordinal);
        }

        /// <inheritdoc />
        public override bool Equals(object obj) {
            return obj is MenuHistoryEventViewModel other && Equals(other);
        }

        public override int GetHashCode() {
            // Shifting only NewValue makes an entry with old and new values swapped usually hash
            // differently.
            return OldValue.GetHashCode()
                   ^ (NewValue.GetHashCode() << 8)
                   ^ MenuNumber.GetHashCode()
                   ^ Timestamp.GetHashCode()
                   ^ Title.GetHashCode();
        }
    }
}
