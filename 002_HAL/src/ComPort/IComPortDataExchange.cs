using System;
using HAL.ComPort.Events;
using UTIL.StateReportHandling;

namespace HAL.ComPort
{
    /// <summary>
    /// EndOfFile is a single char, so a two-character terminator such as "\r\n" cannot be expressed
    /// here.
    /// </summary>
    public interface IComPortDataExchange : IDisposable
    {
        event EventHandler<ComPortDataEventArgs> OnDataReceived;

        event EventHandler<ErrorReport> OnErrorOccured;

        Guid Id { get; }

        /// <summary>
        /// Returns the end of file of the com port exchange.
        ///
        /// Important: it is only a character. Expriment shows that this char was a '\r' (return) with some adapters.
        /// Not carrige return for linux.
        /// </summary>
        /// <value>The end of file.</value>
        char EndOfFile { get; }

        void Write(byte[] data);

    }
}
