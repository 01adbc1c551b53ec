/*
 * Turns arbitrary text into a file name by replacing spaces with underscores and then removing
 * characters the pattern rejects.
 */
using System;
using System.Text.RegularExpressions;

namespace Torvitec.BlueControl.Core.Extensions
{
    public static class StringExtensions
    {
        private static readonly Regex Sanitizer = new Regex(
            @"[^0-9\p{L}-_]+",
            RegexOptions.Compiled,
            TimeSpan.FromSeconds(1)
        );


        public static string ToValidFilename(this string str, string defaultFilename = null)
        {
            // A null string throws NullReferenceException here. Spaces are converted before
            // sanitising, so they survive as separators instead of being dropped.
            str = str.Replace(' ', '_');
            var validFileName = Sanitizer.Replace(str, string.Empty);
            // If nothing survives, defaultFilename is returned, or an empty string when none was
            // given.
            return validFileName.Length == 0
                ? (defaultFilename ?? string.Empty)
                : validFileName;
        }
    }
}
