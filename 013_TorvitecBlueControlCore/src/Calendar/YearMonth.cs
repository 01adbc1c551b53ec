using System;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Calendar
{
    /// <summary>
    /// A <c>struct</c> type presenting a combination of a full calendar year (1-9999) and a calendar month (1-12)
    /// </summary>
    public struct YearMonth : IEquatable<YearMonth>, IComparable<YearMonth>
    {
        /// <summary>
        /// The earliest possible <see cref="YearMonth" /> that can be represented, which is calendar January, Year 1.
        /// </summary>
        public static readonly YearMonth MinValue = new YearMonth(1, Calendar.Month.January);

        /// <summary>
        /// The latest possible <see cref="YearMonth" /> that can be represented, which is calendar December, Year 9999.
        /// </summary>
        public static readonly YearMonth MaxValue = new YearMonth(9999, Calendar.Month.December);

        /// <summary>
        /// The month value.
        /// </summary>
        public Month Month { get; }

        /// <summary>
        /// The year value.
        /// </summary>
        public ushort Year { get; }

        /// <summary>
        /// Initializes a new instance of <see cref="YearMonth" /> to the specified <paramref name="month" /> and <paramref name="year" />.
        /// </summary>
        /// <param name="month">The month value.</param>
        /// <param name="year">The year value.</param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="month" /> is not a valid value of <see cref="Month" />.<br />
        /// -or-<br />
        /// <paramref name="year" /> is earlier than <see cref="MinValue" />
        /// -or-<br />
        /// <paramref name="year" /> is later than <see cref="MaxValue" />
        /// </exception>
        public YearMonth(Month month, ushort year) : this(year, month)
        {
            // These range checks run after the private constructor has already validated the
            // month.
            if (year < MinValue.Year)
                throw new ArgumentOutOfRangeException(
                    $"The year {year} is not valid. The earliest date is {MinValue}");

            if (year > MaxValue.Year)
                throw new ArgumentOutOfRangeException(
                    $"The year {year} is not valid. The latest date is {MaxValue}");
        }

        /// <summary>
        /// The arguments are in reverse order so this signature differs from the public one. This
        /// constructor skips the year range checks, which is why MinValue and MaxValue can be built
        /// through it.
        /// </summary>
        private YearMonth(ushort year, Month month)
        {
            // This rejects month values that are not defined in the Month enum.
            Guard.ValueExists(month);
            Month = month;
            Year = year;
        }

        /// <summary>
        /// Creates a new <see cref="YearMonth"/> from <see cref="DateTimeOffset.Month"/> and <see cref="DateTimeOffset.Year"/> of a <see cref="DateTimeOffset"/>
        /// </summary>
        /// <param name="date"><see cref="DateTimeOffset"/> to get the month and year from</param>
        /// <returns>A <see cref="YearMonth"/> that is equivalent to the date part of <paramref name="date"/></returns>
        public static YearMonth FromDate(DateTimeOffset date) => new YearMonth((Month)(date.Month - 1), (ushort)date.Year);

        /// <summary>
        /// Returns a string representation of this YearMonth
        /// </summary>
        /// <returns>String representation of this YearMonth</returns>
        public override string ToString() => $"{Month} {Year}";

        /// <summary>
        /// Gets a new DateOnly which defines a day in the month corresponding to this YearMonth.
        /// </summary>
        /// <param name="day">The day in the month of this YearMonth</param>
        /// <returns>New DateOnly instance with the year and month set to the values of this YearMonth and the specified <paramref name="day"/></returns>
        public DateOnly At(byte day) => new DateOnly(Year, (byte)Month + 1, day);

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            if (obj is YearMonth yearMonth)
            {
                return Equals(yearMonth);
            }
            return false;
        }

        /// <inheritdoc/>
        public bool Equals(YearMonth other)
        {
            return Month == other.Month && Year == other.Year;
        }

        /// <inheritdoc/>
        public override int GetHashCode() => ((int)Month << 16) ^ Year.GetHashCode();

        public static bool operator == (YearMonth a, YearMonth b) => a.Equals(b);

        public static bool operator != (YearMonth a, YearMonth b) => !a.Equals(b);

        /// <inheritdoc />
        public int CompareTo(YearMonth other)
        {
            if (Year == other.Year)
            {
                return Month.CompareTo(other.Month);
            }

            return Year.CompareTo(other.Year);
        }

        public static bool operator <(YearMonth left, YearMonth right) => left.CompareTo(right) < 0;

		public static bool operator <=(YearMonth left, YearMonth right) => left.CompareTo(right) <= 0;

        public static bool operator >(YearMonth left, YearMonth right) => left.CompareTo(right) > 0;

		public static bool operator >=(YearMonth left, YearMonth right) => left.CompareTo(right) >= 0;
    }
}
