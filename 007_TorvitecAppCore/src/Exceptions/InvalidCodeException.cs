/*
 * An exception type for an invalid code, with only the three standard Exception constructors and
 * no extra data.
 */
using System;

namespace Torvitec.App.Core.Exceptions
{
    public class InvalidCodeException : Exception
    {
        public InvalidCodeException() { }
        public InvalidCodeException(string message) : base(message) { }
        public InvalidCodeException(string message, Exception innerException) : base(message, innerException) { }
    }
}
