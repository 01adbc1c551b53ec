/*
 * Checks connection codes in two ways. IsValid returns a bool and can optionally rethrow the parse
 * error. EnsureIsValid throws when the code is invalid. Codes starting with "mock" pass without
 * parsing.
 */
using System;
using Torvitec.Core;
using SAL.BlueConnect.API.Devices.Register;

namespace Torvitec.App.Core.Models.Scanning.DataCodes
{
    public static class ConnectionCodeValidator
    {
        public static void EnsureIsValid(String code)
        {
            Guard.NotNull(code, nameof(code));

            // Passing rethrowException makes the parser's own FormatException surface, with its
            // detailed message.
            if (!IsValid(code, rethrowException: true))
            {
                throw new FormatException("Connection code was parsed but contained faulty data.");
            }
        }

        public static Boolean IsValid(String code, Boolean rethrowException = false)
        {
            Guard.NotNull(code, nameof(code));

            // The match is ordinal and case-sensitive, so "Mock..." still goes through parsing.
            if (code.StartsWith("mock", StringComparison.InvariantCulture))
            {
                return true;
            }

            try
            {
                // Builds a RegisterDevice only as a parse test. Only a FormatException counts as
                // invalid; any other exception propagates.
                new RegisterDevice(code);
            }
            catch (FormatException)
            {
                if (rethrowException)
                {
                    throw;
                }

                return false;
            }

            return true;
        }

    }
}
