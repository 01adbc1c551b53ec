/*
 * A connection exception for a missing service type. It adds no members and is caught together
 * with other InvalidDeviceConnectionException cases.
 */
using System;
namespace Torvitec.App.Core.Exceptions
{
    public class MissingServiceTypeException : InvalidDeviceConnectionException
    {
        public MissingServiceTypeException() { }
        public MissingServiceTypeException(string message) : base(message) { }
        public MissingServiceTypeException(string message, Exception innerException) : base(message, innerException) { }
    }
}
