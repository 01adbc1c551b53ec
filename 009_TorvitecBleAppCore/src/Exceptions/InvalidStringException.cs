/*
 * Abstract base for localized input-validation errors. Each subclass fixes its message key and
 * supplies ValidityRulesHint, a text describing a valid value, which may be empty or null.
 */
using System;
using Torvitec.App.Core.Exceptions;

namespace Torvitec.BleApp.Core.Exceptions
{
    public abstract class InvalidStringException : LocalizedException
    {
        public abstract string ValidityRulesHint { get; }

        protected InvalidStringException(string messageKey, params object[] args) : base(messageKey, args)
        {
        }

        protected InvalidStringException(string messageKey, Exception innerException, params object[] args) : base(
            messageKey, innerException, args)
        {
        }
    }
}
