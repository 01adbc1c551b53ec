/*
 * Localized error for a share token whose message key and format arguments come from the caller.
 * Unlike the other string errors here, its rules hint is null, so readers of ValidityRulesHint
 * must handle null.
 */
using System;
using Torvitec.App.Core.Exceptions;

namespace Torvitec.BleApp.Core.Exceptions
{
    public class InvalidShareTokenException : InvalidStringException
    {
        public override string ValidityRulesHint => null;

        public InvalidShareTokenException(string messageKey, params object[] args) : base(messageKey, args)
        {
        }

        public InvalidShareTokenException(string messageKey, Exception innerException, params object[] args) : base(
            messageKey, innerException, args)
        {
        }
    }
}
