/*
 * Turns an HttpRequestException into an ApiCallException whose message names the kind of network
 * failure, when the inner exception is a WebException. ThrowDetailedHttpRequestException throws
 * the mapped exception, while GetDetailedHttpRequestException returns it for the caller to handle.
 * Both funnel into the private status switch in GetDetailedException.
 */
using System;
using System.Net;
using System.Net.Http;
using Torvitec.Core;
using Torvitec.BleApp.Core.Exceptions;

namespace Torvitec.BleApp.Core.Services.ExceptionMessageHandling
{
    public class ExceptionMessageHandlingService : IExceptionMessageHandlingService
    {
        public ExceptionMessageHandlingService()
        {
        }

        /// <summary>
        /// Never returns normally: after the null guard it throws either the mapped exception or a
        /// generic ApiCallException with the server-communication message.
        /// </summary>
        public void ThrowDetailedHttpRequestException(HttpRequestException httpRequestException)
        {
            Guard.That<ApiCallException>(httpRequestException is null, Strings.ErrorServerCommunication);
            // Only a WebException inner exception carries a status to map; any other inner
            // exception, or none, falls through to the generic error below.
            if (httpRequestException.InnerException is not null && httpRequestException.InnerException is WebException)
            {
                throw GetDetailedException(httpRequestException.InnerException as WebException);
            }

            throw new ApiCallException(Strings.ErrorServerCommunication);
        }

        public Exception GetDetailedHttpRequestException(HttpRequestException httpRequestException)
        {
            // Returns the argument unchanged, including null, when there is no WebException to
            // inspect, so callers may get back the original HttpRequestException rather than an
            // ApiCallException.
            if (httpRequestException == null || httpRequestException.InnerException == null || httpRequestException.InnerException is not WebException)
            {
                return httpRequestException;
            }

            return GetDetailedException(httpRequestException.InnerException as WebException);
        }

        /// <summary>
        /// Picks one message per WebExceptionStatus; for example a Timeout status yields an
        /// ApiCallException with ErrorServerCommunicationTimeout. ConnectFailure and every unlisted
        /// status share the generic message.
        /// </summary>
        private Exception GetDetailedException(WebException webException)
        {
            Guard.NotNull(webException, nameof(webException));
            ApiCallException apiCallException = null;
            switch (webException.Status)
            {
                case WebExceptionStatus.ConnectFailure:
                    apiCallException = new ApiCallException(Strings.ErrorServerCommunication);
                    break;
                case WebExceptionStatus.ConnectionClosed:
                    apiCallException =
                        new ApiCallException(Strings.ErrorServerCommunicationPrematurelyClosed);
                    break;
                case WebExceptionStatus.NameResolutionFailure:
                    apiCallException = new ApiCallException(Strings.ErrorServerCommunicationHostname);
                    break;
                case WebExceptionStatus.ProxyNameResolutionFailure:
                    apiCallException = new ApiCallException(Strings.ErrorServerCommunicationProxyname);
                    break;
                case WebExceptionStatus.SecureChannelFailure:
                    apiCallException = new ApiCallException(Strings.ErrorServerCommunicationSslCommon);
                    break;
                case WebExceptionStatus.Timeout:
                    apiCallException = new ApiCallException(Strings.ErrorServerCommunicationTimeout);
                    break;
                case WebExceptionStatus.TrustFailure:
                    apiCallException = new ApiCallException(Strings.ErrorServerCommunicationSslCertificate);
                    break;
                default:
                    apiCallException = new ApiCallException(Strings.ErrorServerCommunication);
                    break;
            }
            return apiCallException;
        }
    }
}
