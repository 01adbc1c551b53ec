/*
 * Records one change of a menu value from a service history entry: the menu's title and number,
 * the old and new values each wrapped as a StatefulMenu, and the entry's timestamp. Equality and
 * hashing use all five, so two entries match only when the same menu changed between equal values
 * at the same moment.
 */
using System;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Extensions.System;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Menus.Stateful;
using Torvitec.Core;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;

namespace Torvitec.BlueControl.Core.Device.Api.Data
{
    public struct MenuHistoryInformation : IEquatable<MenuHistoryInformation>
    {
        public MenuHistoryInformation(Menu menu, IServicePropertyHistory propertyHistory)
        {
            Guard.NotNull(menu, nameof(menu));
            Guard.NotNull(propertyHistory, nameof(propertyHistory));

            // A menu without text gets an empty title, so a constructed instance never has a null
            // Title.
            Title = menu.Text ?? string.Empty;
            // Old and new values are wrapped the same way with ValueOrigin.Initial, so they differ
            // only in the raw value passed.
            OldValue = new StatefulMenu(menu, ValueOrigin.Initial, propertyHistory.ValueOld);
            NewValue = new StatefulMenu(menu, ValueOrigin.Initial, propertyHistory.ValueNew);
            MenuNumber = menu.Number;
            Timestamp = propertyHistory.Timestamp.ToDateTimeOffsetSafe();
        }

        public string Title { get; }
        public StatefulMenu NewValue { get; }
        public StatefulMenu OldValue { get; }
        public MenuNumber MenuNumber { get; }
        public DateTimeOffset Timestamp { get; }

        public override bool Equals(object obj)
        {
            return obj is MenuHistoryInformation other && Equals(other);
        }

        public static bool operator ==(MenuHistoryInformation left, MenuHistoryInformation right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(MenuHistoryInformation left, MenuHistoryInformation right)
        {
            return !left.Equals(right);
        }

        public bool Equals(MenuHistoryInformation other)
        {
            // The two-argument Equals here is the static object.Equals, which tolerates null and
            // otherwise defers to StatefulMenu's own Equals.
            return Title == other.Title && Equals(NewValue, other.NewValue) && Equals(OldValue, other.OldValue) && MenuNumber.Equals(other.MenuNumber) && Timestamp.Equals(other.Timestamp);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The null checks matter only for default(MenuHistoryInformation), where the
                // constructor has not run and the reference fields are null.
                var hashCode = (Title != null ? Title.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (NewValue != null ? NewValue.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (OldValue != null ? OldValue.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ MenuNumber.GetHashCode();
                hashCode = (hashCode * 397) ^ Timestamp.GetHashCode();
                return hashCode;
            }
        }
    }
}
