/*
 * Checks and repairs DoP numbers of the form four characters, a separator, a ten-character order
 * number, a T or separator, and three characters. Normalize pads or trims only the order number
 * part, so Validate can then accept the result.
 */
using System;
using System.Text.RegularExpressions;
using Torvitec.Core.Linq;

namespace Torvitec.BlueControl.Core.DoP
{
    /// <summary>
    ///  Class to normalize a DoP number.
    /// </summary>
    public static class DopNumberFormat
    {
        public const string LeadingSeparator = "-";

        //language=Regex
        private static readonly Regex ValidationPattern = new Regex(@"^[\d|\w]{4}" + LeadingSeparator +
            @"(\d|\w){" + OrderNumberLength + @"}[T|-][\d|\w]{3}$",
            RegexOptions.Compiled, TimeSpan.FromSeconds(1));

        //language=Regex
        private static readonly Regex NormalizationPattern = new Regex(@"^([\d|\w]{4}-)([\d|\w]+)([\d|\w]{4})$",
            RegexOptions.Compiled, TimeSpan.FromSeconds(1));

        /// <summary>
        /// Matches the validation pattern's length: 4 + 1 + 10 + 1 + 3 = 19.
        /// </summary>
        public const int MaxDopLength = 19;
        private const char PaddingCharacter = '0';
        private const int OrderNumberLength = 10;

        public static bool Validate(string dopNumber)
        {
            // Each match is limited to one second; a slower match throws
            // RegexMatchTimeoutException.
            return !dopNumber.IsNullOrEmpty() && ValidationPattern.IsMatch(dopNumber);
        }

        public static bool ValidIfNormalized(string dopNumber)
        {
            return !dopNumber.IsNullOrEmpty()  && Normalize(dopNumber).IsValid;
        }

        public static DopNumber Normalize(string dopNumber)
        {
            // Regex.Match throws on null input, which is why ValidIfNormalized checks for null or
            // empty first.
            var match = NormalizationPattern.Match(dopNumber);
            if (!match.Success)
            {
                return dopNumber;
            }

            var orderNumber = match.Groups[2].Value;

            // Example: "ABCD-12345T001" gives order number "12345", padded to "0000012345",
            // yielding "ABCD-0000012345T001"; a longer order number keeps only its last ten
            // characters.
            if (orderNumber.Length != OrderNumberLength)
            {
                orderNumber = orderNumber.PadLeft(OrderNumberLength, PaddingCharacter);
                orderNumber = orderNumber.Substring(orderNumber.Length - OrderNumberLength);
                return match.Groups[1].Value + orderNumber + match.Groups[3].Value;
            }

            return dopNumber;
        }
    }
}
