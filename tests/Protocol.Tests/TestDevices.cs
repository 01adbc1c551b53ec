/*
 * Test doubles of a device link. RecordingStream keeps written bytes until Flush, then records
 * them as one chunk and raises OnDataSend. IdOnlyDevice is a RemoteDevice that carries only an id,
 * with empty streams and queue and connection methods that do nothing. The key chain tests use it
 * where the signed reader needs a device only for its id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PAL.QueueHandling;
using PAL.RemoteDevices;
using PAL.Streaming;
using ErrorEventArgs = UTIL.StateReportHandling.ErrorEventArgs;

namespace Protocol.Tests;

/// <summary>
/// Test double of a device's transmit stream: each Flush is one chunk sent, answered at once by
/// OnDataSend as a device link would.
/// </summary>
internal class RecordingStream : NotifingStream
{
    /// <summary>
    /// Bytes written since the last Flush.
    /// </summary>
    private readonly MemoryStream _pending = new MemoryStream();
    public readonly List<byte[]> Chunks = new List<byte[]>();

    public override event EventHandler OnDataReceived = delegate { };
    public override event EventHandler OnDataSend = delegate { };
    public override event EventHandler<ErrorEventArgs> OnError = delegate { };
    public override event EventHandler OnDataTransferStarted = delegate { };

    public override bool CanRead => false;
    public override bool CanSeek => false;
    public override bool CanWrite => true;
    /// <summary>
    /// Length and Position describe only the unflushed bytes; setting Position is ignored.
    /// </summary>
    public override long Length => _pending.Length;
    public override long Position { get => _pending.Position; set { } }

    public override void Write(byte[] buffer, int offset, int count) => _pending.Write(buffer, offset, count);

    public override void Flush()
    {
        // ToArray copies, so clearing the buffer afterwards leaves the recorded chunk intact; a
        // Flush with nothing written records an empty chunk.
        Chunks.Add(_pending.ToArray());
        _pending.SetLength(0);
        // Raised after the chunk is recorded, so handlers already find it in Chunks.
        OnDataSend(this, EventArgs.Empty);
    }

    /// <summary>
    /// Reading always returns 0, as the stream cannot be read.
    /// </summary>
    public override int Read(byte[] buffer, int offset, int count) => 0;
    public override long Seek(long offset, SeekOrigin origin) => 0;
    public override void SetLength(long value) { }
}

/// <summary>
/// Test double of a remote device that only has an id.
/// </summary>
internal class IdOnlyDevice : RemoteDevice
{
    private readonly Guid _id;
    public IdOnlyDevice(Guid id) => _id = id;

    public override event EventHandler<BroadcastEventArgs> OnBroadcastChanged = delegate { };
    public override event EventHandler<int> OnSignalStrengthChanged = delegate { };
    public override event EventHandler OnRxReady = delegate { };
    public override event EventHandler OnTxReady = delegate { };
    public override event EventHandler OnConnected = delegate { };
    public override event EventHandler OnConnectFailed = delegate { };
    public override event EventHandler OnDisconnected = delegate { };

    /// <summary>
    /// Shared empty stream and queue instances, so the device has nothing to send or receive.
    /// </summary>
    public override NotifingStream TxStream => NotifingStream.Emtpy;
    public override NotifingStream RxStream => NotifingStream.Emtpy;
    public override NotifingQueue<MemoryStream> RxQueue => NotifingQueue<MemoryStream>.Empty;
    public override Guid Id => _id;
    public override byte[] BroadcastData { get; set; } = new byte[0];
    public override int SignalStrength => 0;

    public override void Connect() { }
    public override void Connect(int rate) { }
    public override void Disconnect() { }
    public override void Dispose() { }
}
