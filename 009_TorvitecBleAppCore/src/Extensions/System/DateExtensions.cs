using System;
using Torvitec.Core.Extensions;

namespace Torvitec.BleApp.Core.Extensions.System
{
    public static class DateExtensions
    {
        /// <summary>
        /// Takes midnight of the date as UTC, so 1970-01-02 gives 86400000 whatever the local time
        /// zone.
        /// </summary>
        public static long ToUnixTimeStampMilliseconds(this Date date)
        {
            return new DateTimeOffset(date.ToDateTimeAtMidnight(), TimeSpan.Zero).ToUnixTimeMilliseconds();
        }
    }
}
