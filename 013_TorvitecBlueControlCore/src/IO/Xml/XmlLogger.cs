/*
 * Collects XML parsing errors in a list until they are fetched, and defines the error record and
 * exception type used with it. FetchErrors hands over the current list and starts a new one, so
 * each logged error is returned by only one fetch.
 */
using System;
using System.Collections.Generic;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.IO.Xml
{
    public class XmlLogger
    {
        private List<XmlParseError> exceptions = new List<XmlParseError>();

        public void LogError(Exception e, string description)
        {
            this.exceptions.Add(new XmlParseError(e, description));
        }

        public void LogError(string description)
        {
            // A plain Exception is created because XmlParseError rejects a null exception.
            this.exceptions.Add(new XmlParseError(new Exception(), description));
        }

        public void LogError(XmlParseError e)
        {
            this.exceptions.Add(e);
        }

        public void LogError(Exception e)
        {
            // The description is empty rather than null because XmlParseError rejects null.
            this.exceptions.Add(new XmlParseError(e, ""));
        }

        public List<XmlParseError> FetchErrors()
        {
            // The list itself is handed over and the field is then replaced rather than cleared,
            // so later LogError calls do not change the caller's list.
            List<XmlParseError> errors = exceptions;
            Clean();
            return errors;
        }

        public void Clean()
        {
            this.exceptions = new List<XmlParseError>();
        }
    }

    public class XmlParseError
    {
        public Exception Exception { get; }
        public string Description { get; }

        public XmlParseError(Exception exception, string description)
        {
            Guard.NotNull(exception, nameof(exception));
            Guard.NotNull(description, nameof(description));
            Exception = exception;
            Description = description;
        }

        public override string ToString()
        {
            // For example, a FormatException with the description "bad id" prints
            // "FormatException: bad id".
            return Exception.GetType().Name + ": " + Description;
        }
    }

    public class XmlParseException : Exception
    {
        public XmlParseException()
        {
        }

        public XmlParseException(string message) : base(message)
        {
        }

        public XmlParseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
