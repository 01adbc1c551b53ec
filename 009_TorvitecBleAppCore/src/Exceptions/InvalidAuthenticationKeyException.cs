/*
 * Plain exception type with no state of its own. Its three constructors pass nothing, a message,
 * or a message and an inner exception on to Exception.
 */
using System;

namespace Torvitec.BleApp.Core.Exceptions
{
    public class InvalidAuthenticationKeyException : Exception
    {
        public InvalidAuthenticationKeyException()
        {
        }

        public InvalidAuthenticationKeyException(string message) : base(message)
        {
        }

        public InvalidAuthenticationKeyException(string message, Exception innerException) : base(message,
                                                                                                   innerException)
        {
        }
    }
}
