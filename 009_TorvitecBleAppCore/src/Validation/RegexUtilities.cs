/*
 * Checks whether a string is a valid email address. It first converts an internationalized domain
 * to its ASCII form and then lets MailAddress parse the result.
 */
using System;
using System.Globalization;
using System.Net.Mail;
using System.Text.RegularExpressions;

namespace Torvitec.BleApp.Core.Validation
{
    public static class RegexUtilities
    {
        public static bool IsValidEmail(string email)
        {

            string DomainMapper(Match match)
            {
                var idn = new IdnMapping();
                var domainName = idn.GetAscii(match.Groups[2].Value);

                return match.Groups[1].Value + domainName;
            }

            if (string.IsNullOrWhiteSpace(email))
            {
                return false;
            }

            try
            {
                // The 200 ms timeout bounds the regex. A timeout, or an invalid domain label that
                // IdnMapping rejects with ArgumentException, counts as invalid.
                email = Regex.Replace(email, @"(@)(.+)$", DomainMapper,
                                      RegexOptions.None, TimeSpan.FromMilliseconds(200));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }

            try
            {
                var _ = new MailAddress(email);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
