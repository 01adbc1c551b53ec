/*
 * An exception type for an invalid implementation. It carries no extra data and only passes a
 * message and an inner exception to Exception.
 */
using System;

namespace Torvitec.App.Core.Exceptions
{
    public class InvalidImplementationException : Exception
    {
        public InvalidImplementationException()
        {
        }

        public InvalidImplementationException(string message) : base(message)
        {
        }

        public InvalidImplementationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
