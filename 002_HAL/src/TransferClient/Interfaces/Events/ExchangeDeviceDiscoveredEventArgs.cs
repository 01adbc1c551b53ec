/*
 * Event data carrying one discovered exchange device, fixed at construction because the setter is
 * private.
 */
using System;

namespace HAL.TransferClient.Interfaces.Events
{
    public class ExchangeDeviceDiscoveredEventArgs : EventArgs
    {
        public IExchangeDevice ExchangeDevice { get; private set; }

        public ExchangeDeviceDiscoveredEventArgs(IExchangeDevice exchangeDevice)
        {
            ExchangeDevice = exchangeDevice;
        }
    }
}
