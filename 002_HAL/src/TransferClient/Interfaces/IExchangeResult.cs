/*
 * Result of an exchange: a text or byte payload, plus an error flag and the exception.
 */
using System;

namespace HAL.TransferClient.Interfaces
{
    public interface IExchangeResult
    {
        string Result { get; }

        byte[] ByteResult { get; }

        bool ErrorOccurred { get; }

        Exception ExchangeException { get; }

    }
}
