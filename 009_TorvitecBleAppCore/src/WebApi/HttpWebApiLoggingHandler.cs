/*
 * Sits in the HttpClient handler chain and passes each request on unchanged, logging at debug
 * level before handing it on and after the inner handler answers.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.WebApi
{
    /// <summary>
    /// Logs each web API request with its method and address, and the status code of its answer.
    /// </summary>
    public class HttpWebApiLoggingHandler : DelegatingHandler
    {
        private readonly ILogger _logger;

        public HttpWebApiLoggingHandler(ILogger logger)
        {
            Guard.NotNull(logger, nameof(logger));
            _logger = logger;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            _logger.LogDebug("Web API request {0} {1}", request.Method, request.RequestUri);
            // If the inner handler throws or is cancelled, the exception propagates and no
            // response line is logged.
            var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            // The int cast logs the numeric code, e.g. 404 rather than NotFound.
            _logger.LogDebug("Web API response {0} for {1}", (int)response.StatusCode, request.RequestUri);
            return response;
        }
    }
}
