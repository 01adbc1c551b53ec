using System;

namespace PAL.TransferStream
{
    /// <summary>
    /// Data to be sent to one transfer host.
    /// </summary>
    public class TransferRequest
    {
        public Uri Host { get; private set; }

        public string Data { get; private set; }

        public TransferRequest(Uri host, string data)
        {
            Host = host;
            Data = data;
        }
    }
}
