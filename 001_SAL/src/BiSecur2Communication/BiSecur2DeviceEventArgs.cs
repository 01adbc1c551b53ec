/*
 * Event data carrying the IBiSecur2Device an event refers to, set once at construction.
 */
using System;

namespace SAL.BiSecur2Communication
{
    public class BiSecur2DeviceEventArgs : EventArgs
    {
        public IBiSecur2Device Device { get; private set; }

        public BiSecur2DeviceEventArgs(IBiSecur2Device device)
        {
            Device = device;
        }
    }
}
