/*
 * Event data carrying the BleDevice that a discovery reported.
 */
using System;

namespace PAL.BluetoothStream.events
{
    public class DeviceFoundEventArgs :EventArgs
    {
        public BleDevice Device {get; private set;}
        public DeviceFoundEventArgs(BleDevice device)
        {
            Device = device;
        }
    }
}
