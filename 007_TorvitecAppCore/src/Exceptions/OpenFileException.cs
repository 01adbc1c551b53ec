/*
 * An exception type for a failure to open a file, with only the three standard Exception
 * constructors.
 */
using System;

namespace Torvitec.App.Core.Exceptions
{
    public class OpenFileException : Exception
    {
        public OpenFileException() { }
        public OpenFileException(string message) : base(message) { }
        public OpenFileException(string message, Exception innerException) : base(message, innerException) { }
    }
}
