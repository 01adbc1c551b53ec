/*
 * Represents an HTTP endpoint as an exchange device whose connected state depends only on whether
 * Host is set. Connect copies the host from CompleteUri and Disconnect clears it. Each
 * DiscoverExchangeDataObjects call wraps the given URI in a new HttpExchangeObject, appends it to
 * ExchangeDataObject and raises OnExchangeObjectDiscovered.
 */
using System;
using System.Collections.Generic;
using UTIL.Helper;
using HAL.TransferClient.Interfaces;
using HAL.TransferClient.Interfaces.Events;

namespace HAL.TransferClient.Http
{
    public class HttpExchangeDevice : IExchangeDevice
    {
        #region Ctor

        public HttpExchangeDevice(Uri url)
        {
            CompleteUri = url;
            ExchangeDataObject = new List<IExchangeDataObject>();
            Id = GuidHelper.CreateIdFromUrl(url);
        }

        #endregion
        
        public bool IsConnected => !String.IsNullOrEmpty(Host);
        public string Host { get; private set; }
        public Uri CompleteUri { get; private set; }
        public Guid Id { get; private set; }
        public IList<IExchangeDataObject> ExchangeDataObject { get; private set; }
        public void Connect()
        {
            Host = CompleteUri.Host;
        }

        public void Disconnect()
        {
            Host = null;
        }

        public void DiscoverExchangeDataObjects(Uri serviceUri)
        {
            var httpService = new HttpExchangeObject(serviceUri);
            // Duplicates are not checked: two calls with the same URI add two objects and raise
            // two events.
            ExchangeDataObject.Add(httpService);
            OnExchangeObjectDiscovered.Invoke(this, new ExchangeObjectDiscoveredEventArgs(httpService));
        }

        /// <summary>
        /// The empty default handler keeps Invoke from hitting null when there are no subscribers.
        /// </summary>
        public event EventHandler<ExchangeObjectDiscoveredEventArgs> OnExchangeObjectDiscovered = (sender, args) => { };
    }
}
