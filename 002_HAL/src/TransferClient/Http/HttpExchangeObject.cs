/*
 * Performs one HTTP request per data object, choosing GET or POST from the words in the service
 * URL's path. The constructor derives both the request type and the Id from the URL, Send runs the
 * matching async request synchronously, and the outcome comes back as an ExchangeResult that Send
 * turns into a finished or error event. Certificate checking for both request kinds goes through
 * the shared static callback.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using UTIL.Logging;
using HAL.TransferClient.Interfaces;
using HAL.TransferClient.Interfaces.Events;

namespace HAL.TransferClient.Http
{
    public class HttpExchangeObject : IExchangeDataObject
    {
        #region Ctor

        public HttpExchangeObject(Uri uri)
        {
            Service = uri;
            // The field initializer runs first, then this call overwrites _type through the ref
            // parameter.
            Id = CreateIdFromService(uri, ref _type);
        }

        #endregion
        
        private HttpRestType _type = HttpRestType.UNKNOWN;
        public HttpRestType Type => _type;
        public Uri Service { get; private set; }
        public Guid Id { get; private set; }

        public event EventHandler<ExchangeDataObjectEventArgs> OnTransferStarted = (sender, args) => { };
        public event EventHandler<ExchangeDataObjectEventArgs> OnTransferProgressChange = (sender, args) => { };
        public event EventHandler<ExchangeDataObjectEventArgs> OnTransferFinished = (sender, args) => { };
        public event ErrorEventHandler OnErrorOccurred = (sender, args) => { };

        public void Send(byte[] data)
        {
            Log.Debug("Sende Http daten!");

            // Stays null when Type is UNKNOWN, which the null check below reports as an error.
            ExchangeResult result = null!;
            
            switch (Type)
            {
                case HttpRestType.GET:
                    // Blocks the caller until the request finishes; running it inside Task.Run
                    // lets the awaits resume on the thread pool rather than on the caller's
                    // context.
                    result = Task.Run(() => GetDataAsync(data)).Result;
                    break;
                case HttpRestType.POST:
                    result = Task.Run(() => PostDataAsync(data)).Result;
                    break;
            }

            if (result == null)
            {
                OnErrorOccurred.Invoke(this, new ErrorEventArgs(new Exception("Http result is null!")));
                return;
            }
            
            if (!result.ErrorOccurred)
            {
                // The response text is re-encoded as UTF-8 bytes; the status is SUCCESS and the
                // native object is the boxed integer 0.
                OnTransferFinished.Invoke(this, 
                    new ExchangeDataObjectEventArgs(this, ExchangeStatus.SUCCESS, 0, System.Text.Encoding.UTF8.GetBytes(result.Result)));
            }
            else
            {
                // Wraps the caught exception, keeping its message and the original as inner
                // exception.
                OnErrorOccurred.Invoke(this, new ErrorEventArgs(new Exception(result.ExchangeException!.Message, result.ExchangeException)));
            }
        }

        private async Task<ExchangeResult> PostDataAsync(byte[] data)
        {
            try
            {
                var request = (HttpWebRequest) WebRequest.Create(Service);
                request.Method = "POST";
                // 2000 milliseconds.
                request.Timeout = 2000;
                request.ServerCertificateValidationCallback += Request_ServerCertificateValidationCallback;
                // The whole body is written and the request stream closed before the response is
                // awaited.
                using (var requestStream = request.GetRequestStream()) requestStream.Write(data, 0, data.Length);

                using (var response = await request.GetResponseAsync())
                using (var stream = response.GetResponseStream())
                {
                    var responseStr = "";
                    // Reads the entire body as text before the response and stream are disposed.
                    using (var reader = new StreamReader(stream!)) responseStr = reader.ReadToEnd();

                    Console.Out.WriteLine("Response: {0}", responseStr);
                    
                    return new ExchangeResult(responseStr);
                }
            }
            catch (Exception e)
            {
                // Any failure, including timeouts and HTTP error statuses, becomes an error result
                // instead of an exception.
                return new ExchangeResult(e);
            }
        }
        
        private async Task<ExchangeResult> GetDataAsync(byte[]? data)
        {
            try
            {
                // GET needs the data bytes as a path suffix; null gives an error result rather
                // than a request.
                if (data == null)
                    return new ExchangeResult(new Exception("No Get parameter set"));

                // The data is decoded as UTF-8 and appended after a slash, so a service path
                // ending in /get with data "42" requests /get/42.
                var request = (HttpWebRequest)WebRequest.Create(Service.AbsoluteUri + "/" + Encoding.UTF8.GetString(data));
                request.ServerCertificateValidationCallback += Request_ServerCertificateValidationCallback;
                request.Method = "GET";
                request.Timeout = 2000;
                
                using (var response = await request.GetResponseAsync())
                using (var stream = response.GetResponseStream())
                {
                    var responseStr = "";
                    using (var reader = new StreamReader(stream!)) responseStr = reader.ReadToEnd();

                    Console.Out.WriteLine("Response: {0}", responseStr);
                    
                    return new ExchangeResult(responseStr);
                }
            }
            catch (Exception e)
            {
                return new ExchangeResult(e);
            }
            
        }
        
        /// <summary>
        /// Uppercases the unescaped path and checks POST before GET, so the match ignores case and
        /// a path containing both becomes POST; "/api/Target" contains GET inside TARGET and
        /// becomes GET. The chosen word's UTF-8 bytes fill the start of a 16-byte array that
        /// becomes the Guid, so all POST objects share one Id, all GET objects another, and paths
        /// with neither share a third.
        /// </summary>
        private Guid CreateIdFromService(Uri url, ref HttpRestType type)
        {
            if (url == null)
            {
                type = HttpRestType.UNKNOWN;
                return Guid.Empty;
            }

            var result = "";
            var path = url.GetComponents(UriComponents.Path, UriFormat.Unescaped).ToUpper();
            if (path.Contains("POST"))
            {
                result = "POST";
                type = HttpRestType.POST;
            }
            else if (path.Contains("GET"))
            {
                result = "GET";
                type = HttpRestType.GET;
            }

            // 16 bytes is the length the Guid constructor requires; the at most four bytes of the
            // word fit at the front.
            var bytes = new byte[16];
            var b = Encoding.UTF8.GetBytes(result);
            b.CopyTo(bytes, 0);
            return new Guid(bytes);
        }
        
        /// <summary>
        ///     Callback for handling webrequest certification for services
        /// </summary>
        /// <param name="sender">callback sender</param>
        /// <param name="certificate">certificate</param>
        /// <param name="chain">certificate chain</param>
        /// <param name="sslPolicyErrors">ssl policies</param>
        public static bool Request_ServerCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Accepts the certificate outright when there are no policy errors.
            if (sslPolicyErrors == SslPolicyErrors.None)
                return true;
            // With chain errors, each chain status must be NoError, except that UntrustedRoot is
            // let through when the certificate's subject equals its issuer; any other status
            // rejects it.
            if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) != SslPolicyErrors.None)
            {
                if (chain != null && chain.ChainStatus != null)
                {
                    foreach (var chainStatus in chain.ChainStatus)
                        if (((certificate.Subject != certificate.Issuer)
                             || chainStatus.Status != X509ChainStatusFlags.UntrustedRoot)
                            && chainStatus.Status != X509ChainStatusFlags.NoError)
                            return false;
                }

                return true;
            }

            // Reached only when the errors do not include chain errors, such as a name mismatch or
            // a missing certificate, and these are rejected.
            return false;
        }
    }

    /// <summary>
    /// Http specific exchange result for request and response.
    /// </summary>
    public class ExchangeResult : IExchangeResult
    {
        /// <summary>
        /// Each constructor fills one payload; ErrorOccurred is true only for the exception
        /// constructor, and Send reads Result, which only the string constructor sets.
        /// </summary>
        public ExchangeResult(string result)
        {
            Result = result;
            ErrorOccurred = false;
        }

        public ExchangeResult(byte[] result)
        {
            ByteResult = result;
            ErrorOccurred = false;
        }
        
        public ExchangeResult(Exception exception)
        {
            ExchangeException = exception;
            ErrorOccurred = true;
        }
        
        public string Result { get; set; }
        public byte[] ByteResult { get; set; }
        public bool ErrorOccurred { get; set; }
        public Exception ExchangeException { get; set; }
    }

    /// <summary>
    /// Exception when thrown on the web api
    /// </summary>
    public class ApiWebException : WebException
    {
        /// <summary>
        /// Returns the status name of the error case
        /// </summary>
        public string StatusName => "Status";

        /// <summary>
        /// StatusName is the constant text "Status", so the output reads [ApiWebException:
        /// StatusName=Status, Message = ...].
        /// </summary>
        public override string ToString()
        {
            return $"[ApiWebException: StatusName={StatusName}, Message = {Message}]";
        }
    }
}
