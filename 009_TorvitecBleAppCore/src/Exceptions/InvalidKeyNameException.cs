/*
 * Localized error under key "key_name_invalid" that wraps the exception causing it; its rules hint
 * is Strings.KeyNameValidityrules.
 */
using System;

namespace Torvitec.BleApp.Core.Exceptions
{
    public class InvalidKeyNameException : InvalidStringException
    {
        public override string ValidityRulesHint => Strings.KeyNameValidityrules;

        public InvalidKeyNameException(Exception innerException)
            : base("key_name_invalid", innerException)
        {
        }
    }
}
