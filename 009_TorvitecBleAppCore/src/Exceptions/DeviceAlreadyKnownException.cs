using System;

namespace Torvitec.BleApp.Core.Exceptions
{
    /// <summary>
    ///     Represents errors that occur because the device (shared or owned) has already been added or paired.
    /// </summary>
    public class DeviceAlreadyKnownException : Exception
    {
        /// <summary>
        /// A message is always required; there is no parameterless constructor.
        /// </summary>
        public DeviceAlreadyKnownException(string message) : base(message)
        {
        }

        public DeviceAlreadyKnownException(string message, Exception innerException) : base(message, innerException)
        {
        }

    }
}
