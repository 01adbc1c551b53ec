/*
 * A connection exception for a device that does not grant a needed action, so it can be caught as
 * an InvalidDeviceConnectionException.
 */
using System;
using SAL.BlueConnect.API.Devices;

namespace Torvitec.App.Core.Exceptions
{
    public class MissingDeviceActionException : InvalidDeviceConnectionException
    {
        public MissingDeviceActionException() { }
        public MissingDeviceActionException(string message) : base(message) { }
        public MissingDeviceActionException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Builds the message from the device id and the missing action, and adds that the device
        /// may not be connected.
        /// </summary>
        public MissingDeviceActionException(Guid deviceId, DeviceAction missingAction)
            : this($"The device {deviceId} does not grant the {missingAction} action. Maybe the device is not connected") { }
    }
}
