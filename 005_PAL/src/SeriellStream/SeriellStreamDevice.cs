using HAL.ComPort;
using HAL.ComPort.Events;
using PAL.RemoteDevices;
using PAL.RemoteDevices.events;
using PAL.Streaming;
using UTIL.Helper;
using System.Collections.Generic;
using System.Text;
using System;
using System.Linq;
using UTIL.StateReportHandling;
using PAL.QueueHandling;

namespace PAL.SeriellStream
{
    /// <summary>
    /// Presents a serial COM port as a RemoteDevice. The Id is derived from the port name.
    /// Connect(rate) drops earlier services, awaits the port connection, discovers exchange
    /// services, wraps each one, and awaits its stream discovery in turn before raising
    /// OnConnected. When a service reports an exchange, that exchange becomes both the receive and
    /// transmit stream, and OnRxReady and OnTxReady are raised. Port errors and connect exceptions
    /// both surface as OnConnectFailed. There is no real receive queue, and SignalStrength is
    /// always 0. Dispose detaches handlers, clears services and closes the port.
    /// </summary>
    public class SeriellStreamDevice : RemoteDevice
    {
        /// <summary>
        /// Both streams start as the shared empty stream, so RxStream and TxStream are never null
        /// before an exchange is found.
        /// </summary>
        private NotifingStream _rxStream = NotifingStream.Emtpy;
        private NotifingStream _txStream = NotifingStream.Emtpy;
        private Guid _deviceId;
        public override NotifingStream RxStream => _rxStream;
        public override NotifingStream TxStream => _txStream;
        public override Guid Id => _deviceId;
        /// <summary>
        /// Plain auto-property that starts as null; this class never raises OnBroadcastChanged.
        /// </summary>
        public override byte[] BroadcastData { get; set; }
        public override int SignalStrength
        {
            get => 0;
        }

        private IList<SeriellStreamComService> _seriellStreamComServices;
        private readonly IComPort _comPort;

        public override event EventHandler<BroadcastEventArgs> OnBroadcastChanged = delegate { };
        public override event EventHandler<int> OnSignalStrengthChanged = delegate { };
        public override event EventHandler OnRxReady = delegate { };
        public override event EventHandler OnTxReady = delegate { };
        public override event EventHandler OnConnected = delegate { };
        public override event EventHandler OnConnectFailed = delegate { };
        public override event EventHandler OnDisconnected = delegate { };

        public override NotifingQueue<System.IO.MemoryStream> RxQueue => NotifingQueue<System.IO.MemoryStream>.Empty;

        public SeriellStreamDevice(IComPort comPort)
        {
            // The same port name always yields the same Id, because it is derived only from that
            // name.
            _deviceId = CreateDeviceId(comPort.PortName);
            _comPort = comPort;
            _comPort.OnComPortExchangeServicesDiscovered += _comPort_OnComPortExchangeServicesDiscovered;
            _comPort.OnErrorOccured += _comPort_OnErrorOccured;
            _seriellStreamComServices = new DisposableCollection<SeriellStreamComService>();
        }

        private void _comPort_OnErrorOccured(object sender, ErrorReport e)
        {
            // Forwards the port as sender, not this device, with the report's message and code
            // wrapped in SeriallErrorEventArgs.
            OnConnectFailed(sender, new SeriallErrorEventArgs(e.Message, e.Code));
        }

        private void _comPort_OnComPortExchangeServicesDiscovered(object sender, ComPortExchangeServiceEventArgs e)
        {
        }
        public override void Connect()
        {
        }

        public override void Disconnect()
        {
        }

        public override void Dispose()
        {
            _comPort.OnComPortExchangeServicesDiscovered -= _comPort_OnComPortExchangeServicesDiscovered;
            _comPort.OnErrorOccured -= _comPort_OnErrorOccured;
            foreach (var service in _seriellStreamComServices)
            {
                // Handlers are removed before Clear, so cleared services no longer call back into
                // this device.
                service.OnSeriellStreamComExchangeFound -= SeriellStreamService_OnSeriellStreamComExchangeFound;
                service.OnErrorOccurred -= SeriellStreamService_OnErrorOccurred;
            }
            _seriellStreamComServices.Clear();
            // The port is closed only after its services are released.
            _comPort.CloseConnection();
        }

        /// <summary>
        /// Puts the ASCII bytes of the name into a 16-byte buffer; unused bytes stay zero, and
        /// Guid(byte[]) needs exactly 16. Example: "COM3" fills bytes 0 to 3 with 'C','O','M','3'
        /// and leaves 4 to 15 as zero. Characters outside ASCII become '?'.
        /// </summary>
        private Guid CreateDeviceId(string comPort)
        {
            var bytes = new byte[16];
            var torvitecService = Encoding.ASCII.GetBytes(comPort);
            // A port name longer than 16 characters is cut to its first 16 bytes, since the
            // destination has only 16 bytes.
            Buffer.BlockCopy(torvitecService, 0, bytes, 0, Math.Min(torvitecService.Length, bytes.Length));
            return new Guid(bytes);
        }

        /// <summary>
        /// Being async void, the caller cannot await this or see its exceptions; the outcome
        /// reaches callers only through events.
        /// </summary>
        public override async void Connect(int rate)
        {
            // All is used as a loop here: the lambda always returns true, so every service is
            // visited.
            _seriellStreamComServices.All(service =>
            {
                service.OnSeriellStreamComExchangeFound -= SeriellStreamService_OnSeriellStreamComExchangeFound;
                service.OnErrorOccurred -= SeriellStreamService_OnErrorOccurred;
                return true;
            });
            _seriellStreamComServices.Clear();
            // Awaits the connect task; when it yields false, nothing is discovered and
            // OnConnected is not raised.
            try
            {
                if (await _comPort.TryToConnectAsync(rate))
                {
                    var services = await _comPort.DiscoverExchangeServiceAsync();
                    foreach (var serialService in services)
                    {
                        var service = new SeriellStreamComService(serialService);
                        service.OnSeriellStreamComExchangeFound += SeriellStreamService_OnSeriellStreamComExchangeFound;
                        service.OnErrorOccurred += SeriellStreamService_OnErrorOccurred;

                        _seriellStreamComServices.Add(service);
                        // Services are discovered one at a time, in the order the port returned
                        // them.
                        await service.StartStreamDiscovery();
                    }
                    // Raised only after every service's discovery has been awaited, so any
                    // OnRxReady raised during that discovery comes first.
                    OnConnected(this, EventArgs.Empty);
                }
            }
            catch (Exception)
            {
                // Handlers get EventArgs.Empty here, not SeriallErrorEventArgs, and the exception
                // itself is dropped.
                OnConnectFailed(this, EventArgs.Empty);
            }
        }

        private void SeriellStreamService_OnErrorOccurred(object sender, ErrorReport e)
        {
        }

        private void SeriellStreamService_OnSeriellStreamComExchangeFound(object sender, SeriellStreamComExchangeEventArgs e)
        {
            // One exchange serves as both directions. A later exchange found by any service
            // replaces the earlier one.
            _rxStream = e.Exchange;
            _txStream = e.Exchange;
            OnRxReady(this, EventArgs.Empty);
            OnTxReady(this, EventArgs.Empty);
        }
    }
}
