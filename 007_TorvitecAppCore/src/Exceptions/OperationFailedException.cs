/*
 * An exception type for a failed operation, offering only the three standard Exception
 * constructors and no extra data.
 */
using System;
namespace Torvitec.App.Core.Exceptions
{
    public class OperationFailedException : Exception
    {
        public OperationFailedException() { }
        public OperationFailedException(string message) : base(message) { }
        public OperationFailedException(string message, Exception innerException) : base(message, innerException) { }
    }
}
