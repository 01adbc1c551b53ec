/*
 * One side, old or new, of a menu value change. Text comes from MenuValueFormatter; for list menus
 * ValueRepresentation is the representation of the parameter whose Value equals the raw value,
 * otherwise the unknown label. Equality compares both strings ordinally.
 */
using System;
using System.Linq;
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Formatting;
using Torvitec.BlueControl.Core.Menus.Stateful;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels {

    public class MenuHistoryChangeViewModel : BaseItemViewModel, IEquatable<MenuHistoryChangeViewModel> {
        public MenuHistoryChangeViewModel(StatefulMenu statefulMenu) {
            Guard.NotNull(statefulMenu, nameof(statefulMenu));

            var menu = statefulMenu.Menu;
            // A missing value becomes its type's default, so it can still match a list parameter
            // whose value is that default.
            var rawValue = statefulMenu.Value.GetValueOrDefault();
            Text = MenuValueFormatter.Format(statefulMenu);

            if (menu is ListMenu listMenu) {
                var parameter = listMenu.Parameters.FirstOrDefault(p => p.Value == rawValue);
                // No matching parameter, or one without a representation, falls back to the
                // unknown label.
                ValueRepresentation = parameter?.Representation ?? Strings.CommonUnknownValue;
            }
        }

        /// <summary>
        /// The initializer is what non-list menus keep, since the constructor only overrides it for
        /// list menus.
        /// </summary>
        public string ValueRepresentation { get; } = Strings.CommonUnknownValue;
        public string Text { get; }

        public bool Equals(MenuHistoryChangeViewModel other) {
            if (other is null) return false;
            return Text.Equals(other.Text, StringComparison.Ordinal) && ValueRepresentation.Equals(other.ValueRepresentation, StringComparison.Ordinal);
        }

        public override bool Equals(object obj) {
            return obj is MenuHistoryChangeViewModel other && Equals(other);
        }

        public override int GetHashCode() {
            // The shift keeps equal Text and ValueRepresentation hashes from cancelling to zero,
            // as a plain XOR would.
            return Text.GetHashCode() ^ (ValueRepresentation.GetHashCode() << 8);
        }
    }
}
