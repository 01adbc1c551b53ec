/*
 * Exception types that each carry an AmplitudeSharp SendResult, exposed read-only as Result. The
 * six subclasses add nothing except their type, so a catch block can pick out one case by type or
 * catch AmplitudeException to handle them all.
 */
using AmplitudeSharp.Api;
using static AmplitudeSharp.Api.IAmplitudeApi;

namespace AmplitudeLibrary.AmplitudeExceptions
{
    public class AmplitudeException : Exception
    {
        private SendResult _sendResult;
        public SendResult Result { get { return _sendResult; } }
        /// <summary>
        /// Calls Exception's parameterless constructor, so Message is the default text and holds no
        /// detail of the result; read Result for that.
        /// </summary>
        public AmplitudeException(SendResult result)
        {
            _sendResult = result;
        }
    }

    public class ProxyNeededException : AmplitudeException
    {
        public ProxyNeededException(SendResult result) : base(result)
        {
        }
    }

    public class RequestTooLargeException : AmplitudeException
    {
        public RequestTooLargeException(SendResult result) : base(result)
        {
        }
    }

    public class ServerErrorException : AmplitudeException
    {
        public ServerErrorException(SendResult result) : base(result)
        {
        }
    }

    public class ServiceUnavailableException : AmplitudeException
    {
        public ServiceUnavailableException(SendResult result) : base(result)
        {
        }
    }

    public class TooManyRequesetsException : AmplitudeException
    {
        public TooManyRequesetsException(SendResult result) : base(result)
        {
        }
    }

    public class InvalidUploadException : AmplitudeException
    {
        public InvalidUploadException(SendResult result) : base(result)
        {
        }
    }
}
