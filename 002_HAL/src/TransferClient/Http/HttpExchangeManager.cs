/*
 * Tracks HTTP and HTTPS endpoints as exchange devices and raises events as they are discovered,
 * connected and disconnected. StartDiscovery turns each new URL into a device through
 * CreateDevice, adds it to DiscoveredDevices, raises OnDeviceDiscovered and then asks the device
 * to discover its data objects. ConnectToDevice and Disconnect move devices in and out of
 * ConnectedDevices, judged by the device's own IsConnected after the call. StartDownload works on
 * the static _webRequest, which callers must assign first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using UTIL.DependencyService;
using HAL.TransferClient.Interfaces;
using HAL.TransferClient.Interfaces.Events;

namespace HAL.TransferClient.Http
{
    public class HttpExchangeManager : IExchangeManager
    {
        /// <summary>
        /// Shared by every instance; StartDownload dereferences it, so it must be set beforehand or
        /// that call throws.
        /// </summary>
        public static HttpWebRequest _webRequest;
        public static void RegisterDependency()
        {
            DependencyService.Register<IExchangeManager, HttpExchangeManager>(true);
        }
        #region Ctor

        public HttpExchangeManager()
        {
            DiscoveredDevices = new List<IExchangeDevice>();
            ConnectedDevices = new List<IExchangeDevice>();
        }
        
        #endregion

        #region IExchangeManager<>
        
        /// <summary>
        /// Awaits the response of the shared request through the Begin/End pair and disposes it at
        /// once; it returns true whenever a response arrives, while request failures surface as
        /// exceptions from the await.
        /// </summary>
        public async Task<bool> StartDownload()
        {
            using var response = (HttpWebResponse)await Task.Factory.FromAsync(_webRequest.BeginGetResponse, _webRequest.EndGetResponse, null);
            return true;
        }

        /// <summary>
        /// The scan timeout for the exchange request
        /// </summary>
        public TimeSpan ScanTimeout
        {
            get => _timeOut;
            set => _timeOut = value;
        }
        /// <summary>
        /// 500 ticks, which is 50 microseconds.
        /// </summary>
        private TimeSpan _timeOut = new TimeSpan(500);

        /// <summary>
        /// The current ExchangeManager status (scanning or idle)
        /// </summary>
        public bool IsScanning { get; private set; }

        /// <summary>
        /// All discovered devices, regardless their connection status.
        /// </summary>
        public IList<IExchangeDevice> DiscoveredDevices { get; private set; }

        /// <summary>
        /// Only connected devices.
        /// </summary>
        public IList<IExchangeDevice> ConnectedDevices { get; private set; }

        #endregion

        #region Events

        /// <summary>
        /// Scan timeout elapsed event.
        /// </summary>
        public event EventHandler OnScanTimeoutElapsed = (sender, args) => { };

        /// <summary>
        /// Exchange device discovered event.
        /// </summary>
        public event EventHandler<ExchangeDeviceDiscoveredEventArgs> OnDeviceDiscovered = (sender, args) => { };

        /// <summary>
        /// Exchange device connected event.
        /// </summary>
        public event EventHandler<ExchangeDeviceConnectionEventArgs> OnDeviceConnected =
            (sender, args) => { };

        /// <summary>
        /// Exchange device disconnected event.
        /// </summary>
        public event EventHandler<ExchangeDeviceConnectionEventArgs> OnDeviceDisconnected =
            (sender, args) => { };

        /// <summary>
        /// Like the other events, starts with an empty handler so Invoke can be called without a
        /// null check.
        /// </summary>
        public event EventHandler<ExchangeDeviceConnectionEventArgs> OnDeviceFailedToConnect =
            (sender, args) => { };

        #endregion

        public void StopDiscovery()
        {
            IsScanning = false;
        }

        public void StartDiscovery(Uri[] urls)
        {
            // A null or empty array returns without touching IsScanning.
            if (urls == null || urls.Length == 0) return;

            // Stays true after the loop; only StopDiscovery clears it.
            IsScanning = true;
            
            foreach (var url in urls)
            {
                // Matching is by equality with each device's CompleteUri, so a URL already listed
                // is skipped and no event fires for it.
                if (ListContainsHost(DiscoveredDevices, url)) continue;
                var exchangeDevice = CreateDevice(url);
                DiscoveredDevices.Add(exchangeDevice);
                // Raised before DiscoverExchangeDataObjects, so handlers see the device before its
                // data objects are discovered.
                OnDeviceDiscovered.Invoke(this, new ExchangeDeviceDiscoveredEventArgs(exchangeDevice));
                exchangeDevice.DiscoverExchangeDataObjects(url);
            }
        }

        public void ConnectToDevice(IExchangeDevice device)
        {
            device.Connect();
            // Success is judged from the device's state after Connect; if it is still disconnected
            // nothing is added and no event is raised.
            if (device.IsConnected)
            {
                // The Contains guard keeps the list free of duplicates, but the connected event
                // still fires on a repeated connect.
                if (!ConnectedDevices.Contains(device)) ConnectedDevices.Add(device);
                OnDeviceConnected.Invoke(this, new ExchangeDeviceConnectionEventArgs(device));
            }
        }

        public void Disconnect(IExchangeDevice device)
        {
            device.Disconnect();
            if (!device.IsConnected)
            {
                // Remove does nothing if the device was never in the list.
                ConnectedDevices.Remove(device);
                OnDeviceDisconnected.Invoke(this, new ExchangeDeviceConnectionEventArgs(device));
            }
        }

        #region Help Methods

        private bool ListContainsHost(IList<IExchangeDevice> devices, Uri url)
        {
            var first = devices.FirstOrDefault(arg => arg.CompleteUri == url);
            return first != null;
        }
        
        private IExchangeDevice CreateDevice(Uri uri)
        {
            // Null and any scheme other than http or https both yield an EmptyExchangeDevice, so
            // callers always get a non-null device.
            if (uri == null) return new EmptyExchangeDevice();

            if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps) return new HttpExchangeDevice(uri);

            return new EmptyExchangeDevice();
        }

        #endregion
    }
}
