/*
 * Localized error for an invalid channel name; it shares its hint, Strings.KeyNameValidityrules,
 * with InvalidKeyNameException.
 */
using System;

namespace Torvitec.BleApp.Core.Exceptions
{
    public class InvalidChannelNameException : InvalidStringException
    {
        public override string ValidityRulesHint => Strings.KeyNameValidityrules;

        public InvalidChannelNameException(Exception innerException)
            : base("channel_name_invalid", innerException)
        {
        }
    }
}
