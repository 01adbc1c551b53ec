/*
 * The base exception for device connection failures. MissingDeviceActionException and
 * MissingServiceTypeException derive from it, so catching this type also catches both.
 */
using System;

namespace Torvitec.App.Core.Exceptions
{
    public class InvalidDeviceConnectionException : Exception
    {
        public InvalidDeviceConnectionException()
        {
        }

        public InvalidDeviceConnectionException(string message) : base(message)
        {
        }

        public InvalidDeviceConnectionException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
