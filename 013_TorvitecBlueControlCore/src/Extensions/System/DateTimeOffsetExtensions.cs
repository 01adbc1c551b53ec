using System;

namespace Torvitec.BlueControl.Core.Extensions.System
{
    public static class DateTimeOffsetExtensions
    {
        /// <summary>
        /// Takes the date as seen in the value's own offset, not in UTC.
        /// </summary>
        public static DateOnly GetDate(this DateTimeOffset dateTime) => new DateOnly(dateTime.Year, dateTime.Month, dateTime.Day);

        public static TimeOnly GetTime(this DateTimeOffset dateTimeOffset) => new TimeOnly(dateTimeOffset.TimeOfDay.Ticks);

        /// <summary>
        /// Drops the seconds and their fractions, keeping the offset, e.g. 10:15:42 becomes 10:15:00.
        /// </summary>
        public static DateTimeOffset StripSeconds(this DateTimeOffset value) => value.AddTicks(-(value.Ticks % TimeSpan.TicksPerMinute));
    }
}
