/*
 * Adapts a com port data exchange to a NotifingStream. Reads see only the latest received block:
 * each new block clears the read buffer, so bytes of an earlier block that were not yet read are
 * gone. Writes collect in a separate buffer. Flush raises OnDataTransferStarted, sends everything
 * in one write, empties the buffer and raises OnDataSend. Handlers such as PackageWriter's run
 * inside Flush, so they can write and flush their next chunk from there.
 */
using System;
using System.IO;
using HAL.ComPort;
using HAL.ComPort.Events;
using PAL.Streaming;
using UTIL.StateReportHandling;
using ErrorEventArgs = UTIL.StateReportHandling.ErrorEventArgs;

namespace PAL.SeriellStream
{
    /// <summary>
    /// Stream over one com port data exchange: each received block replaces the read buffer and
    /// raises OnDataReceived; written bytes wait until Flush sends them in one write.
    /// </summary>
    public class SeriellStreamComExchange : NotifingStream
    {
        private readonly IComPortDataExchange _exchange;
        private readonly MemoryStream _received = new MemoryStream();
        private readonly MemoryStream _toSend = new MemoryStream();

        public override event EventHandler OnDataReceived = delegate { };
        public override event EventHandler OnDataSend = delegate { };
        public override event EventHandler<ErrorEventArgs> OnError = delegate { };
        public override event EventHandler OnDataTransferStarted = delegate { };

        public SeriellStreamComExchange(IComPortDataExchange exchange)
        {
            _exchange = exchange;
            _exchange.OnDataReceived += Exchange_OnDataReceived;
            _exchange.OnErrorOccured += Exchange_OnErrorOccured;
        }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        /// <summary>
        /// Length and Position refer to the received block, not to bytes waiting to be sent.
        /// </summary>
        public override long Length => _received.Length;
        public override long Position { get => _received.Position; set => _received.Position = value; }

        private void Exchange_OnDataReceived(object sender, ComPortDataEventArgs e)
        {
            // The buffer is cleared, filled and rewound, so Read starts at the first byte of the
            // new block.
            _received.SetLength(0);
            _received.Write(e.Data, 0, e.Data.Length);
            _received.Position = 0;
            // Raised only once the block can be read.
            OnDataReceived(this, EventArgs.Empty);
        }

        private void Exchange_OnErrorOccured(object sender, ErrorReport e)
        {
            OnError(this, new ErrorEventArgs(e));
        }

        public override void Flush()
        {
            OnDataTransferStarted(this, EventArgs.Empty);
            // ToArray takes the whole buffer, whatever its position.
            _exchange.Write(_toSend.ToArray());
            // If the write throws, the bytes stay buffered and OnDataSend is not raised.
            _toSend.SetLength(0);
            OnDataSend(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns 0 once the block is consumed, until the next block arrives.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count) => _received.Read(buffer, offset, count);

        /// <summary>
        /// Seeking is not supported, although Position can still be set directly.
        /// </summary>
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

        public override void SetLength(long value) => throw new NotSupportedException();

        /// <summary>
        /// Nothing goes to the port until Flush.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count) => _toSend.Write(buffer, offset, count);
    }
}
