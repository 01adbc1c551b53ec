using System;

namespace Torvitec.App.Core.Extensions.System
{
    public static class ComparableExtensions
    {
        /// <summary>
        /// True when the value lies between minimum and maximum, both included.
        /// </summary>
        public static bool InRange<T>(this T value, T minimum, T maximum) where T : IComparable<T>
        {
            return value.CompareTo(minimum) >= 0 && value.CompareTo(maximum) <= 0;
        }
    }
}
