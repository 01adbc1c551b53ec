using System;

namespace Torvitec.App.Core.Calendar
{
    /// <summary>
    /// Provides a way to get the current DateTimeOffset. This reference can be temporaly overwritten to return
    /// a different time. This may be useful to generate some dummy data (e.g. the EventStorage) for test cases.
    /// </summary>
    public static class DateTimeReference
    {
        /// <summary>
        /// Null means live system time. A value pins Now for every caller in the process, because
        /// the field is static.
        /// </summary>
        private static DateTimeOffset? _now;

        /// <summary>
        /// Gets the DateTimeOffset of now. Unless the reference time have been changed, this method returns the same result as <see cref="DateTimeOffset.Now"/>
        /// </summary>
        /// <value>The now.</value>
        public static DateTimeOffset Now => _now ?? DateTimeOffset.Now;

        /// <summary>
        /// Sets the static now value. Use this method if you want to temporaly overwrite the current date (e.g. for test cases)
        /// </summary>
        /// <param name="value">Value.</param>
        public static void SetStaticNowValue(DateTimeOffset? value)
        {
            _now = value;
        }

        /// <summary>
        /// Freezes the current time point by calling SetStaticNowValue() with the current time
        /// </summary>
        /// <returns>The value that is used to freeze</returns>
        public static DateTimeOffset Freeze()
        {
            // The clock is read once, so the returned value equals what Now reports until Melt or
            // SetStaticNowValue changes it.
            var now = DateTimeOffset.Now;
            SetStaticNowValue(now);
            return now;
        }

        /// <summary>
        /// Removes any reference to a time property that has been set using <see cref="SetStaticNowValue(DateTimeOffset?)"/>
        /// </summary>
        public static void Melt()
        {
            // Clearing the value makes Now follow DateTimeOffset.Now again.
            SetStaticNowValue(null);
        }

    }
}
