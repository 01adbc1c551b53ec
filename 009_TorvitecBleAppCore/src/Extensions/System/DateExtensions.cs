using System;

namespace Torvitec.BleApp.Core.Extensions.System
{
    public static class DateExtensions
    {
        /// <summary>
        /// Takes midnight of the date as UTC, so 1970-01-02 gives 86400000 whatever the local time
        /// zone.
        /// </summary>
        public static long ToUnixTimeStampMilliseconds(this DateOnly date)
        {
            return new DateTimeOffset(date.ToDateTime(TimeOnly.MinValue), TimeSpan.Zero).ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// Today's date; called on any value, e.g. default(DateOnly).Today().
        /// </summary>
        public static DateOnly Today(this DateOnly date) => DateOnly.FromDateTime(DateTime.Today);
    }
}
