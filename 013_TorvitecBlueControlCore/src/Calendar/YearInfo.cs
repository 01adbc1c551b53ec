using System;

namespace Torvitec.BlueControl.Core.Calendar
{
    /// <summary>Provides static methods for retrieving information about a year.</summary>
    public static class YearInfo
    {
        /// <summary>Number of days to 1:st day of month in a non-leap year</summary>
        private static readonly int[] DaysToMonth365 =
            {
                0,
                31,
                59,
                90,
                120,
                151,
                181,
                212,
                243,
                273,
                304,
                334,
                365
            };
        /// <summary>Number of days to 1:st day of month in a leap year</summary>
        private static readonly int[] DaysToMonth366 =
            {
                0,
                31,
                60,
                91,
                121,
                152,
                182,
                213,
                244,
                274,
                305,
                335,
                366
            };

        /// <summary>Indicates if the specified year is a leap year.</summary>
        /// <param name="year">A 4-digit year.</param>
        /// <returns><see langword="true"/> if <paramref name="year"/> is a leap year, otherwise, <see langword="false"/>.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException"><paramref name="year"/> is not between 1 and 9999.</exception>
        public static bool IsLeapYear(int year)
        {
            // Valid years run from 1 to 9999, the same range DateTime supports.
            if (year < 1 || year > 9999)
                throw new ArgumentOutOfRangeException(nameof(year), year, "A year has to be between 1 and 9999");
            // Testing year & 3 is the same as year % 4 == 0. Century years are leap years only
            // when they divide by 400, so 2000 is one and 1900 is not.
            return (year & 3) == 0 && (year % 100 != 0 || year % 400 == 0);
        }

        /// <summary>Returns the number of days in the specified month and year.</summary>
        /// <param name="year">The year</param>
        /// <param name="month">The month (a number ranging from 1 to 12).</param>
        /// <returns>The number of days in <paramref name="month"/> for the specified <paramref name="year"/>.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException"><paramref name="month"/> is less than 1 or greater than 12. -or- <paramref name="year"/> is less than 1 or greater than 9999.</exception>
        public static int DaysInMonth(int year, int month)
        {
            if (year < 1 || year > 9999)
                throw new ArgumentOutOfRangeException(nameof(year), year, "A year has to be between 1 and 9999");
            if (month < 1 || month > 12)
                throw new ArgumentOutOfRangeException(nameof(month), month, "A month has to be between 1 and 12");
            // Each table gives cumulative days before the start of each month, so the difference
            // between neighboring entries is that month's length. For example, February in a leap
            // year is 60 − 31 = 29.
            var numArray = IsLeapYear(year) ? DaysToMonth366 : DaysToMonth365;
            return numArray[month] - numArray[month - 1];
        }
    }
}
