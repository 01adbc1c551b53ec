/*
 * Converts and normalises date values: a DateTime to a DateTimeOffset with the extreme values
 * mapped directly, a DateTimeOffset shifted to the local zone's offset, and a DateTime reduced to
 * a DateOnly.
 */
using System;

namespace Torvitec.BlueControl.Core.Extensions.System
{
    public static class DateTimeExtensions
    {
        public static DateTimeOffset ToDateTimeOffsetSafe(this DateTime date)
        {
            // The extremes are mapped by hand because the implicit conversion applies an offset,
            // which can push MinValue or MaxValue out of range and throw.
            if (date == DateTime.MinValue)
            {
                return DateTimeOffset.MinValue;
            }
            if (date == DateTime.MaxValue)
            {
                return DateTimeOffset.MaxValue;
            }

            return date;
        }

        public static DateTimeOffset WithLocalTimeZoneOffset(this DateTimeOffset date)
        {
            // The offset is looked up for that specific instant, so daylight saving time is
            // respected. If the offset already matches, the value is returned untouched.
            var localOffset = TimeZoneInfo.Local.GetUtcOffset(date);
            if (localOffset == date.Offset)
            {
                return date;
            }

            return date.ToOffset(localOffset);
        }

        public static DateOnly GetDate(this DateTime dateTime) => new DateOnly(dateTime.Year, dateTime.Month, dateTime.Day);
    }
}
