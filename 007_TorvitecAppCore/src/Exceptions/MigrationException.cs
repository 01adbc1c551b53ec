/*
 * An exception type for migration failures. It adds no members and only passes a message and an
 * inner exception to Exception.
 */
using System;

namespace Torvitec.App.Core.Exceptions
{
    public class MigrationException : Exception
    {
        public MigrationException()
        {
        }

        public MigrationException(string message) : base(message)
        {
        }

        public MigrationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
