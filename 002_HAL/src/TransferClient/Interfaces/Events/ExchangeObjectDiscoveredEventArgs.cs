/*
 * Event data carrying the exchange data object that HttpExchangeDevice passes to
 * OnExchangeObjectDiscovered right after adding it to its list.
 */
using System;

namespace HAL.TransferClient.Interfaces.Events
{
    public class ExchangeObjectDiscoveredEventArgs : EventArgs
    {
        public IExchangeDataObject ExchangeObject { get; private set; }
        
        public ExchangeObjectDiscoveredEventArgs(IExchangeDataObject exchangeObject)
        {
            ExchangeObject = exchangeObject;
        }
    }
}
