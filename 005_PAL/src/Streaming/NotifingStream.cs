using System;
using System.IO;
using System.Text;
using ErrorEventArgs = UTIL.StateReportHandling.ErrorEventArgs;

namespace PAL.Streaming
{
    /// <summary>
    /// Stream whose owner raises events on receive, send and error; the stream counterpart of
    /// <see cref="PAL.QueueHandling.NotifingQueue{T}"/>.
    /// </summary>
    public abstract class NotifingStream : Stream
    {
        /// <summary>
        /// Shared empty stream handed out by devices until their stream is ready.
        /// </summary>
        public static readonly NotifingStream Emtpy = new EmptyStream();

        public abstract event EventHandler OnDataReceived;
        public abstract event EventHandler OnDataSend;
        public abstract event EventHandler<ErrorEventArgs> OnError;
        public abstract event EventHandler OnDataTransferStarted;

        public virtual void StartUpdates()
        { }

        /// <summary>
        /// Writes the text's bytes, UTF-8 when no encoding is given; Flush sends them.
        /// </summary>
        public void Write(string data, Encoding encoding)
        {
            var bytes = (encoding ?? Encoding.UTF8).GetBytes(data);
            Write(bytes, 0, bytes.Length);
        }
    }

    /// <summary>
    /// Placeholder stream: its events never fire, it holds no data and drops what is written.
    /// </summary>
    internal class EmptyStream : NotifingStream
    {
        public override event EventHandler OnDataReceived = delegate { };
        public override event EventHandler OnDataSend = delegate { };
        public override event EventHandler<ErrorEventArgs> OnError = delegate { };
        public override event EventHandler OnDataTransferStarted = delegate { };

        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length => 0;
        public override long Position { get => 0; set { } }

        public override void Flush() { }
        public override int Read(byte[] buffer, int offset, int count) => 0;
        public override long Seek(long offset, SeekOrigin origin) => 0;
        public override void SetLength(long value) { }
        public override void Write(byte[] buffer, int offset, int count) { }
    }
}
