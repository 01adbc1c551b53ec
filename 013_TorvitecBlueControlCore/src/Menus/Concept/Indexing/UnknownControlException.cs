/*
 * Exception type with the usual constructors: one without arguments, one with a message, one with
 * a message and inner exception, and the protected serialization constructor that passes
 * SerializationInfo and StreamingContext to the base.
 */
using System;
using System.Runtime.Serialization;

namespace Torvitec.BlueControl.Core.Menus.Concept.Indexing
{
    public class UnknownControlException : Exception
    {
        public UnknownControlException()
        {
        }

        protected UnknownControlException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public UnknownControlException(string message)
            : base(message)
        {
        }

        public UnknownControlException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
