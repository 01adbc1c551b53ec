/*
 * Uses the value already stored in the context snapshot at the menu index, returned as is for any
 * unit. Only when the snapshot has none does it compute a component, from a default-constructed
 * DateTimeOffset, so that fallback does not depend on the clock.
 */
using System;
using Torvitec.BlueControl.Core.Contexts;

namespace Torvitec.BlueControl.Core.Menus.Timing.Initialization
{
    public class PersistedOrDefaultTimestampInitializer
        : TimestampInitializer
    {
        public override short DefaultFor(
            IMenuWorkingContext context, App.Core.BlueConnect.Api.Model.MenuIndex index, TimestampUnit unit)
        {
            if (context.Snapshot.TryGetMenuValueAtIndex(index, out var value))
            {
                return value.Value;
            }

            var now = new DateTimeOffset();

            switch (unit)
            {
                case TimestampUnit.Year:
                    return (short)now.Year;

                case TimestampUnit.DayAndMonth:
                    return TimestampComponent.EncodeForTransmission(now.Day, now.Month);

                case TimestampUnit.Clock:
                    return TimestampComponent.EncodeForTransmission(now.Hour, now.Minute);

                default:
                    throw new ArgumentOutOfRangeException(nameof(unit), unit, "Unknown timestamp unit");
            }
        }
    }
}
