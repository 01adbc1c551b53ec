/*
 * Localized error for an invalid email address under key "invalid_email_error", with or without an
 * inner exception. Its rules hint is an empty string, not null.
 */
using System;
using Torvitec.App.Core.Exceptions;

namespace Torvitec.BleApp.Core.Exceptions
{
    public class InvalidEmailException : InvalidStringException
    {
        public override string ValidityRulesHint
        {
            get { return String.Empty; }
        }

        public InvalidEmailException(Exception innerException) : base("invalid_email_error", innerException)
        {
        }

        public InvalidEmailException() : base("invalid_email_error")
        {
        }
    }
}
