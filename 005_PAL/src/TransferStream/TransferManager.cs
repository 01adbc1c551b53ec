/*
 * Sends a request's text as UTF-8 to a transfer host found by the HAL exchange manager and reports
 * the reply as text. SendRequest picks the first exchange object of the first discovered device
 * whose complete URI equals the request's host. StartDiscovery must therefore already have found
 * that host; without a match, only an error event is raised. The reply and error handlers are
 * attached for one send and removed once Send returns.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using HAL.TransferClient.Interfaces;
using HAL.TransferClient.Interfaces.Events;
using UTIL.DependencyService;
using UTIL.StateReportHandling;
using ErrorEventArgs = UTIL.StateReportHandling.ErrorEventArgs;

namespace PAL.TransferStream
{
    /// <summary>
    /// Sends requests to transfer hosts through the registered HAL exchange manager. Hosts must be
    /// discovered first; the answer arrives as text through OnDataReceived, failures through
    /// OnError.
    /// </summary>
    public class TransferManager
    {
        private IExchangeManager _exchangeManager;

        public event EventHandler<string> OnDataReceived = delegate { };
        public event EventHandler<ErrorEventArgs> OnError = delegate { };

        private IExchangeManager ExchangeManager
        {
            get
            {
                // The manager is resolved from the dependency service on first use and then kept;
                // the lookup repeats only while it yields null.
                return _exchangeManager ??= DependencyService.Get<IExchangeManager>();
            }
        }

        public void StartDiscovery(string[] hosts)
        {
            // Each host must parse as an absolute URI; a malformed one throws before discovery
            // starts.
            ExchangeManager.StartDiscovery(hosts.Select(host => new Uri(host)).ToArray());
        }

        public void StopDiscovery()
        {
            ExchangeManager.StopDiscovery();
        }

        public async Task SendRequest(TransferRequest request)
        {
            var exchangeObject = ExchangeManager.DiscoveredDevices
                .Where(device => device.CompleteUri == request.Host)
                .SelectMany(device => device.ExchangeDataObject)
                .FirstOrDefault();
            if (exchangeObject == null)
            {
                OnError(this, new ErrorEventArgs(new ErrorReport((int)ExchangeStatus.NOT_FOUND, "No transfer host found for " + request.Host)));
                return;
            }

            // A null result gives an empty string.
            EventHandler<ExchangeDataObjectEventArgs> finished = (sender, e) => OnDataReceived(this, Encoding.UTF8.GetString(e.Result ?? new byte[0]));
            System.IO.ErrorEventHandler failed = (sender, e) => OnError(this, new ErrorEventArgs(new ErrorReport((int)ExchangeStatus.ERROR, e.GetException().Message)));
            exchangeObject.OnTransferFinished += finished;
            exchangeObject.OnErrorOccurred += failed;
            try
            {
                // Send runs on the thread pool, and its exceptions reach the caller. Only events
                // raised before Send returns are forwarded, because finally detaches both
                // handlers.
                await Task.Run(() => exchangeObject.Send(Encoding.UTF8.GetBytes(request.Data ?? "")));
            }
            finally
            {
                exchangeObject.OnTransferFinished -= finished;
                exchangeObject.OnErrorOccurred -= failed;
            }
        }
    }
}
