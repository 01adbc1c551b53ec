/*
 * Defaults each timestamp component to the current moment from DateTimeReference.Now, read once so
 * year, date and clock come from the same instant. Day with month, and hour with minute, are each
 * packed into one short by TimestampComponent.EncodeForTransmission; an unknown unit throws.
 */
using System;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.App.Core.Calendar;
using Torvitec.BlueControl.Core.Contexts;

namespace Torvitec.BlueControl.Core.Menus.Timing.Initialization
{
    public class CurrentTimestampInitializer
        : TimestampInitializer
    {
        public override short DefaultFor(
            IMenuWorkingContext context, MenuIndex index, TimestampUnit unit)
        {
            var now = DateTimeReference.Now;

            switch (unit)
            {
                case TimestampUnit.Year:
                    return (short) now.Year;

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
