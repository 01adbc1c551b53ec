using System;
using System.IO;
using HAL.TransferClient.Interfaces.Events;

namespace HAL.TransferClient.Interfaces
{

    /// <summary>
    /// Send returns nothing. Progress, completion and failure are reported only through the events
    /// below.
    /// </summary>
    public interface IExchangeDataObject
    {

        event EventHandler<ExchangeDataObjectEventArgs> OnTransferStarted;

        event EventHandler<ExchangeDataObjectEventArgs> OnTransferProgressChange;

        event EventHandler<ExchangeDataObjectEventArgs> OnTransferFinished;

        /// <summary>
        /// This is System.IO.ErrorEventHandler, so the exception is read with
        /// ErrorEventArgs.GetException().
        /// </summary>
        event ErrorEventHandler OnErrorOccurred;


        // Interface host on which the service is running
        Uri Service { get; }

        // Interface with which the service can be identified
        Guid Id { get; }


        /// <summary>
        /// Sends the given data to the exchangeDataObject.
        /// </summary>
        /// <param name="data">Data.</param>
        void Send(byte[] data);



    }
}
