/*
 * Joins a time of day to a date as one DateTime, counting ticks from the start of day zero.
 */
using System;

namespace Torvitec.BlueControl.Core.Calendar
{
    public static class DateOnlyExtensions
    {
        private const long TicksPerMillisecond = 10000L;
        private const long TicksPerSecond = TicksPerMillisecond * 1000L;

        private const long TicksPerMinute = TicksPerSecond * 60L;

        private const long TicksPerHour = TicksPerMinute * 60L;

        private const long TicksPerDay = TicksPerHour * 24L;

        /// <summary>
        /// DayNumber times 864,000,000,000 ticks per day, plus the time's ticks; for example, day 1
        /// at midnight gives 864,000,000,000.
        /// </summary>
        public static DateTime On(this TimeOnly time, DateOnly date) => new DateTime(date.DayNumber * TicksPerDay + time.Ticks);
    }
}
