/*
 * Masks the middle of a string with asterisks, keeping the given number of characters visible at
 * each end.
 */
using System;
using System.Security.Cryptography;

namespace Torvitec.BleApp.Core.Extensions
{
    public static class StringExtension
    {
        public static string Blacken(this string value, int beginningVisibleCount, int endVisibleCount)
        {
            if (string.IsNullOrEmpty(value))
            {
                return String.Empty;
            }

            // There is nothing to hide when the two visible ends together cover the whole string,
            // so the string is returned unchanged.
            if (beginningVisibleCount + endVisibleCount >= value.Length)
            {
                return value;
            }

            // Example: "0123456789" with 2 and 3 gives "01" + "*****" + "789". Negative counts
            // make Substring throw.
            var beginningString = value.Substring(0, beginningVisibleCount);
            var endString = value.Substring(value.Length - endVisibleCount);
            var middle = new string('*', value.Length - beginningVisibleCount - endVisibleCount);
            return beginningString + middle + endString;
        }
    }
}
