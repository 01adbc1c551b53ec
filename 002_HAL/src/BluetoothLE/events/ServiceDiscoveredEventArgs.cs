/*
 * Event data carrying a discovered service, assigned once by the constructor and read-only
 * outside.
 */
using System;

namespace HAL.BluetoothLE.events
{
    public class ServiceDiscoveredEventArgs :EventArgs
    {
        public IService Service { get; private set; }

        public ServiceDiscoveredEventArgs(IService service)
        {
            Service = service;
        }
    }
}
