/*
 * Plain exception for an app link that is rejected as invalid, with the three usual constructors
 * and no extra state.
 */
using System;

namespace Torvitec.BleApp.Core.Exceptions
{
    public class InvalidAppLinkException : Exception
    {
        public InvalidAppLinkException()
        {
        }

        public InvalidAppLinkException(string message) : base(message)
        {
        }

        public InvalidAppLinkException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
