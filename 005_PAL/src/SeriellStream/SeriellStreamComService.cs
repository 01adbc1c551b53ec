/*
 * Turns the data exchanges that a com port exchange service discovers into stream exchange events,
 * and forwards the service's error reports with this object as sender. The constructor subscribes
 * to the service's error event and Dispose unsubscribes, so errors reach OnErrorOccurred only
 * between the two calls. StartStreamDiscovery awaits one discovery run and then raises one found
 * event per exchange, wrapping each exchange in a SeriellStreamComExchange.
 */
using System;
using System.Threading.Tasks;
using HAL.ComPort;
using UTIL.StateReportHandling;

namespace PAL.SeriellStream
{
    /// <summary>
    /// Wraps one exchange service of a com port and reports each data exchange it finds as a
    /// stream.
    /// </summary>
    public class SeriellStreamComService : IDisposable
    {
        private readonly IComPortExchangeService _service;

        /// <summary>
        /// Starting with an empty delegate lets the event be raised without a null check, even when
        /// nothing has subscribed.
        /// </summary>
        public event EventHandler<SeriellStreamComExchangeEventArgs> OnSeriellStreamComExchangeFound = delegate { };
        public event EventHandler<ErrorReport> OnErrorOccurred = delegate { };

        public SeriellStreamComService(IComPortExchangeService service)
        {
            _service = service;
            _service.OnErrorOccured += Service_OnErrorOccured;
        }

        public async Task StartStreamDiscovery()
        {
            // Events are raised only after the whole discovery has completed, and an empty result
            // raises none. A faulted discovery task propagates to the caller, since nothing here
            // catches it.
            foreach (var exchange in await _service.DiscoverDataExchangesAsync())
            {
                OnSeriellStreamComExchangeFound(this, new SeriellStreamComExchangeEventArgs(new SeriellStreamComExchange(exchange)));
            }
        }

        private void Service_OnErrorOccured(object sender, ErrorReport e)
        {
            OnErrorOccurred(this, e);
        }

        public void Dispose()
        {
            _service.OnErrorOccured -= Service_OnErrorOccured;
        }
    }

    public class SeriellStreamComExchangeEventArgs : EventArgs
    {
        public SeriellStreamComExchange Exchange { get; private set; }

        public SeriellStreamComExchangeEventArgs(SeriellStreamComExchange exchange)
        {
            Exchange = exchange;
        }
    }

    /// <summary>
    /// A com port error passed on as a failed connect.
    /// </summary>
    public class SeriallErrorEventArgs : EventArgs
    {
        public string Message { get; private set; }
        public int Code { get; private set; }

        public SeriallErrorEventArgs(string message, int code)
        {
            Message = message;
            Code = code;
        }
    }
}
