using System;

namespace Torvitec.App.Core.Exceptions
{
    /// <summary>
    /// No device could be found or built for the given id or code.
    /// </summary>
    public class DeviceNotFoundException : Exception
    {
        public DeviceNotFoundException() { }
        public DeviceNotFoundException(string message) : base(message) { }
        public DeviceNotFoundException(string message, Exception innerException) : base(message, innerException) { }
    }
}
