/*
 * Localized error for a mobile number under key "invalid_phone_error" that wraps its cause;
 * Strings.HintAllowedPhoneNumber is its hint for valid input.
 */
using System;
using Torvitec.App.Core.Exceptions;

namespace Torvitec.BleApp.Core.Exceptions
{
    public class InvalidMobileNumberException : InvalidStringException
    {
        public override string ValidityRulesHint => Strings.HintAllowedPhoneNumber;

        public InvalidMobileNumberException(Exception innerException)
            : base("invalid_phone_error", innerException)
        {
        }
    }
}
