/*
 * Frames one package and feeds it to the stream a chunk at a time. Send builds the buffer and
 * writes the first chunk. Each later OnDataSend writes the next chunk, until the buffer is used
 * up; after that the handler unsubscribes itself. The bytes still to go live in _sendBuffer
 * between events.
 */
using System;
using System.IO;
using System.Linq;
using PAL.Streaming;

namespace SAL.BlueConnect.IO
{
    /// <summary>
    /// Sends one IO package, [io id][total length incl. the 3 header bytes, UInt16][data], in
    /// chunks of at most 20 bytes; each OnDataSend of the stream sends the next chunk.
    /// </summary>
    internal class PackageWriter
    {
        private const int PAYLOAD_SIZE = 20;
        private readonly NotifingStream _stream;
        private byte[] _sendBuffer;

        public PackageWriter(NotifingStream stream)
        {
            _stream = stream;
        }

        public void Send(byte ioId, byte[] data)
        {
            _sendBuffer = new byte[data.Length + IOConstants.SIZE_HEADER];
            _sendBuffer[0] = ioId;
            // The length field holds the full buffer length, header included.
            Buffer.BlockCopy(BitConverter.GetBytes((ushort)_sendBuffer.Length), 0, _sendBuffer, 1, 2);
            Buffer.BlockCopy(data, 0, _sendBuffer, (int)IOConstants.SIZE_HEADER, data.Length);
            // The handler is subscribed before the first chunk, because a stream whose Flush
            // raises OnDataSend at once calls back during SendChunk.
            _stream.OnDataSend += Stream_OnDataSend;
            SendChunk();
        }

        private void Stream_OnDataSend(object sender, EventArgs e)
        {
            // Null means the last chunk already went out, so this event only unsubscribes.
            if (_sendBuffer == null)
            {
                _stream.OnDataSend -= Stream_OnDataSend;
                return;
            }
            SendChunk();
        }

        private void SendChunk()
        {
            byte[] chunk = _sendBuffer.Take(PAYLOAD_SIZE).ToArray();
            // Example: a 45-byte buffer goes out as 20, 20 and 5 bytes, and after the 5 bytes the
            // buffer is null.
            _sendBuffer = _sendBuffer.Length > PAYLOAD_SIZE ? _sendBuffer.Skip(PAYLOAD_SIZE).ToArray() : null;
            var writer = new BinaryWriter(_stream);
            writer.Write(chunk);
            writer.Flush();
        }
    }
}
