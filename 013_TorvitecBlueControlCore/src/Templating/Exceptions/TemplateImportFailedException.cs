/*
 * Exception raised when a template import fails, with the three usual constructors: no arguments,
 * a message, or a message plus its cause.
 */
using System;

namespace Torvitec.BlueControl.Core.Templating.Exceptions
{
    public class TemplateImportFailedException : Exception
    {
        public TemplateImportFailedException()
        {
        }

        public TemplateImportFailedException(string message)
            : base(message)
        {
        }

        public TemplateImportFailedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
