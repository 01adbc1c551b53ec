using System;
using System.Linq;
using System.Security.Cryptography;

namespace UTIL.Extensions
{
    public static class StringExtensions
    {
        public static bool Empty(this string str)
        {
            return string.IsNullOrEmpty(str);
        }

        /// <summary>
        /// Converts a string of hex coded data to a byte array
        /// </summary>
        /// <param name="str">The hex coded string</param>
        /// <returns>Array of bytes</returns>
        /// <exception cref="FormatException">One or more characters in the string are not valid hex characters</exception>
        public static byte[] HexToArray(this string str)
        {
            // Two characters per byte: "0a1F" gives {0x0A, 0x1F} and "" gives an empty array. An
            // odd length such as "abc" throws ArgumentOutOfRangeException on the last pair, and
            // null throws NullReferenceException.
            return Enumerable.Range(0, str.Length)
                .Where(x => x % 2 == 0)
                .Select(x => Convert.ToByte(str.Substring(x, 2), 16))
                .ToArray();
        }

        /// <summary>
        /// Converts a string to an MD5 hash.
        /// </summary>
        /// <param name="str">The string to convert</param>
        /// <returns>The Md5 hash as a string</returns>
        public static string Md5Hash(this string str)
        {
            using (MD5 md5 = MD5.Create())
            {
                // ASCII turns non-ASCII characters into '?', so "ä" and "?" hash alike.
                var inputBytes = System.Text.Encoding.ASCII.GetBytes(str);
                var hash = md5.ComputeHash(inputBytes);

                //Convert Byte Array to Hex String in C#.NET
                return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
