/*
 * Carries one exchange data object's transfer status, native object, result bytes, progress and
 * request id to event handlers, all fixed at construction.
 */
using System;
using System.Runtime.CompilerServices;

namespace HAL.TransferClient.Interfaces.Events
{
    public class ExchangeDataObjectEventArgs
    {
        public IExchangeDataObject ExchangeDataObject { get; private set; }
        public ExchangeStatus ExchangeStatus { get; private set; }
        public Object NativeExchangeDataObject { get; private set; }

        public int ExchangeProgress { get; }
        public Guid ExchangeRequestId { get; }
        public byte[] Result { get; }


        /// <summary>
        /// Progress defaults to 0 and the request id to the default Guid when callers omit them, as
        /// Send does.
        /// </summary>
        public ExchangeDataObjectEventArgs(IExchangeDataObject exchangeObject, ExchangeStatus exchangeStatus, Object nativeExchangeStatus, byte[] result, int exchangeProgress = 0, Guid exchangeRequestId = default)
        {
            ExchangeDataObject = exchangeObject;
            ExchangeStatus = exchangeStatus;
            NativeExchangeDataObject = nativeExchangeStatus;
            Result = result;
            ExchangeProgress = exchangeProgress;
            ExchangeRequestId = exchangeRequestId;
        }
    }
}
