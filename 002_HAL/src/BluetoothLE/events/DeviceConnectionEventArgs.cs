/*
 * Event data for a device connection change, holding the device and an error report that stays
 * null when the constructor gets none.
 */
using System;
using UTIL.StateReportHandling;

namespace HAL.BluetoothLE.events
{
    public class DeviceConnectionEventArgs : EventArgs
    {
        public IDevice Device { get; private set; }

        public ErrorReport Error { get; private set; }

        public DeviceConnectionEventArgs(IDevice device, ErrorReport error = null)
        {
            Device = device;
            Error = error;
        }
    }
}
