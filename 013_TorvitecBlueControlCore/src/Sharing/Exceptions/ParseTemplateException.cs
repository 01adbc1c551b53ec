/*
 * Exception signalling that a shared template document could not be parsed or lacks required
 * attributes, with the standard exception constructors.
 */
using System;

namespace Torvitec.BlueControl.Core.Sharing.Exceptions
{
    public class ParseTemplateException : Exception
    {
        public ParseTemplateException()
        {
        }

        public ParseTemplateException(string message) : base(message)
        {
        }

        public ParseTemplateException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
