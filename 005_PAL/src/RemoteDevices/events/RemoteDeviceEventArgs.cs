/*
 * Event arguments carrying the RemoteDevice a controller reports, set once.
 */
using System;

namespace PAL.RemoteDevices.events
{
    public class RemoteDeviceEventArgs : EventArgs
    {
        public RemoteDevice Device { get; private set; }
        public RemoteDeviceEventArgs(RemoteDevice device)
        {
            Device = device;
        }
    }
}
