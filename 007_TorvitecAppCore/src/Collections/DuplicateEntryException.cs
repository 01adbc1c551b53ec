/*
 * An exception type for a duplicate entry, with only the three standard Exception constructors and
 * no extra data.
 */
using System;

namespace Torvitec.App.Core.Collections
{
    public class DuplicateEntryException : Exception
    {
        public DuplicateEntryException() { }
        public DuplicateEntryException(string message) : base(message) { }
        public DuplicateEntryException(string message, Exception innerException) : base(message, innerException) { }
    }
}
