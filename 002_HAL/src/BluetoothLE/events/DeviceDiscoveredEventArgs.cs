/*
 * Event data carrying a discovered device; the setter is private, so only the constructor assigns
 * it.
 */
using System;

namespace HAL.BluetoothLE.events
{
    public class DeviceDiscoveredEventArgs : EventArgs
    {

        public IDevice Device { get; private set; }

        public DeviceDiscoveredEventArgs(IDevice device)
        {
            Device = device;
        }
    }
}
