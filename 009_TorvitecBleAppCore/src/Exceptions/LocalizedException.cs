/*
 * Exception whose Message is whatever T._ returns for the message key and format arguments,
 * computed before the base constructor runs; subclasses pass keys, not finished text.
 */
using System;
using Torvitec.BleApp.Core.Localization;

namespace Torvitec.BleApp.Core.Exceptions
{
    public class LocalizedException : Exception
    {
        public LocalizedException(string messageKey, params object[] args) : base(T._(messageKey, args))
        {
        }

        public LocalizedException(string messageKey, Exception innerException, params object[] args) : base(
            T._(messageKey, args), innerException)
        {
        }
    }
}
