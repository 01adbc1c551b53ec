/*
 * Localized error under key "invalid_password_error", with or without an inner exception; its
 * rules hint text comes from Strings.PasswordToShortHint.
 */
using System;
using Torvitec.App.Core.Exceptions;

namespace Torvitec.BleApp.Core.Exceptions
{
    public class InvalidPasswordException : InvalidStringException
    {
        public override string ValidityRulesHint => Strings.PasswordToShortHint;

        public InvalidPasswordException(Exception innerException) : base("invalid_password_error", innerException)
        {
        }

        public InvalidPasswordException() : base("invalid_password_error")
        {
        }
    }
}
