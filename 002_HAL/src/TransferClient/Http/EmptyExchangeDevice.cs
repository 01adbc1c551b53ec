/*
 * An IExchangeDevice that never connects or discovers anything. Connect, disconnect and discovery
 * do nothing, and the device reports itself disconnected, with an empty Guid and a fixed
 * placeholder host and URI.
 */
using System;
using System.Collections.Generic;
using HAL.TransferClient.Interfaces;
using HAL.TransferClient.Interfaces.Events;

namespace HAL.TransferClient.Http
{
    public class EmptyExchangeDevice : IExchangeDevice
    {
        public string Host => "www.placeholder-site.example";

        public Guid Id => Guid.Empty;

        public Uri CompleteUri => new Uri("http://www.placeholder-site.example");

        public bool IsConnected => false;

        /// <summary>
        /// A new empty list is returned on each read, so anything added to it is lost.
        /// </summary>
        public IList<IExchangeDataObject> ExchangeDataObject => new List<IExchangeDataObject>();

        public void Connect()
        {
        }

        public void Disconnect()
        {
        }

        public void DiscoverExchangeDataObjects(Uri serviceUri)
        {
        }

        public void DiscoverExchangeServices(params Uri[] serviceUris)
        {
        }

        /// <summary>
        /// Starts with an empty handler and is never raised here.
        /// </summary>
        public event EventHandler<ExchangeObjectDiscoveredEventArgs> OnExchangeObjectDiscovered = (sender, args) => { };
    }
}
