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
    }
}
