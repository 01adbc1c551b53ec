/*
 * Builds ErrorReport values for mock devices and hands them to error callbacks. Dispatch pairs a
 * DeviceCommand made from the given action with the default report from NewError, which carries
 * IORouterResult.FAILED_ACTION_SEQ and "Command failed".
 */
using Torvitec.Core;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.IO.Router;
using System;
using UTIL.StateReportHandling;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking
{
    public static class ErrorMocking
    {
        /// <summary>
        /// Get an error report for the current state
        /// </summary>
        public static ErrorReport NewError(IORouterResult code = IORouterResult.FAILED_ACTION_SEQ,
                                           string message = "Command failed")
        {
            // The enum is cast to its integer value, so both overloads produce the same kind of
            // report.
            return NewError((int)code, message);
        }

        /// <summary>
        /// Get an error report for the current state
        /// </summary>
        public static ErrorReport NewError(int code, string message = "Command failed")
        {
            Guard.NotNull(message, nameof(message));

            return new ErrorReport(code, message);
        }

        public static void Dispatch(
            Action<DeviceCommand, ErrorReport> errorOccurred,
            DeviceAction action)
        {
            Guard.NotNull(errorOccurred, nameof(errorOccurred));

            // The callback runs synchronously on the caller's thread, before Dispatch returns.
            errorOccurred(new DeviceCommand(action), NewError());
        }
    }
}
