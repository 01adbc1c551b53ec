using System;

namespace Torvitec.BlueControl.Core.Calendar
{
    /// <summary>
    /// Collection of extension methods to work conveniently with <see cref="TimeOnly"/> and <see cref="DateOnly"/>.
    /// </summary>
    public static class TimeOnlyExtensions
    {
        /// <summary>
        /// Returns a <see cref="DateTime"/> by combining a <see cref="TimeOnly"/> value with a <see cref="DateOnly"/> value.
        /// </summary>
        /// <param name="date">Date value</param>
        /// <param name="time">Time value</param>
        /// <returns>Combined DateAndTime value</returns>
        public static DateTime At(this DateOnly date, TimeOnly time) => new DateTime(date.DayNumber * 864000000000L + time.Ticks);
    }
}
