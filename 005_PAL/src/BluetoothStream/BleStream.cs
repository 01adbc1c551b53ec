/*
 * Presents one HAL characteristic as a seekable stream backed by a single in-memory buffer.
 * Incoming notifications are appended to that buffer and announced through OnDataReceived. Write
 * only fills the buffer; Flush sends the whole buffer to the characteristic in one write, logs it
 * as hex and empties it. Reads, writes and seeks all share the same buffer and position. GATT
 * failures on updates and writes become OnError, and Dispose stops updates when they are
 * supported, removes the handlers added in the constructor and disposes the characteristic.
 */
using System;
using System.IO;
using HAL.BluetoothLE;
using HAL.BluetoothLE.events;
using PAL.Streaming;
using UTIL.Logging;

namespace PAL.BluetoothStream;

public class BleStream : NotifingStream, IDisposable {
    /// <summary>
    /// Built by the private constructor with no characteristic and no buffer.
    /// </summary>
    public static readonly BleStream Empty = new BleStream();
    private readonly ICharacteristic _halCharacteristic;

    public override event EventHandler OnDataReceived = delegate { };
    public override event EventHandler OnDataSend = delegate { };
    public override event EventHandler<UTIL.StateReportHandling.ErrorEventArgs>? OnError = delegate { };
    public override event EventHandler OnDataTransferStarted = delegate { };
    
    public override bool CanRead {
        get {
            // Readable when the characteristic supports either direct reads or update
            // notifications; the non-short-circuit | evaluates both flags.
            return _halCharacteristic.CanRead | _halCharacteristic.CanUpdate;
        }
    }
    public override bool CanSeek {
        get {
            return buffer.CanSeek;
        }
    }
    public override bool CanWrite {
        get {
            return _halCharacteristic.CanWrite;
        }
    }
    public override long Length {
        get {
            return buffer.Length;
        }
    }

    public override long Position {
        get {
            return buffer.Position;
        }
        set {
            buffer.Position = value;
        }
    }

    private MemoryStream buffer;

   
    private BleStream() {
    }

    internal BleStream(ICharacteristic characteristic) {
        buffer = new MemoryStream();
        _halCharacteristic = characteristic;
        _halCharacteristic.OnCharacteristicError += Characteristic_OnCharacteristicError;

        if (_halCharacteristic.CanUpdate) {
            _halCharacteristic.OnValueUpdated += Characteristic_OnValueUpdated;
        }

        if (_halCharacteristic.CanWrite) {
            _halCharacteristic.OnWriteComplete += Characteristic_OnWriteComplete;
        }
    }

    protected override void Dispose(bool disposing) {
        // Base disposal runs first, and the cleanup below repeats the capability checks used when
        // the handlers were attached.
        base.Dispose(disposing);
        if (_halCharacteristic.CanUpdate) {
            _halCharacteristic.StopUpdates();
            _halCharacteristic.OnValueUpdated -= Characteristic_OnValueUpdated;
        }

        if (_halCharacteristic.CanWrite) {
            _halCharacteristic.OnWriteComplete -= Characteristic_OnWriteComplete;
        }

        _halCharacteristic.OnCharacteristicError -= Characteristic_OnCharacteristicError;
        _halCharacteristic.Dispose();
    }

    public override void StartUpdates() {
        _halCharacteristic.StartUpdates();
    }

    /// <summary>
    /// Appends the value at the end of the buffer and keeps the read position, so unread bytes are
    /// returned before the new ones; with position 4, length 6 and a 3-byte value, bytes land at
    /// 6..8 and the position stays at 4.
    /// </summary>
    private void Characteristic_OnValueUpdated(object? sender, CharacteristicEventArgs e) {
        if (e.GattStatus != GATT_STATUS.GATT_SUCCESS) {
            OnError(this,
                new UTIL.StateReportHandling.ErrorEventArgs(new UTIL.StateReportHandling.ErrorReport(
                    e.GattStatus,
                    "Error while receiving updated Value")));
            return;
        }

        var data = e.Characteristic.Value;
        var readPos = buffer.Position;
        buffer.Seek(0, SeekOrigin.End);
        buffer.Write(data,0,data.Length);
        buffer.Position = readPos;
        OnDataReceived(this, EventArgs.Empty);
    }

    private void Characteristic_OnWriteComplete(object? sender, CharacteristicEventArgs e) {
        // A write failure is reported with its GATT status, and OnDataSend is raised only on
        // success.
        if (e.GattStatus != GATT_STATUS.GATT_SUCCESS) {
            OnError(this,
                new UTIL.StateReportHandling.ErrorEventArgs(new UTIL.StateReportHandling.ErrorReport(
                    e.GattStatus,
                    "Error while writing Value")));
            return;
        }

        OnDataSend(this, EventArgs.Empty);
    }

    private void Characteristic_OnCharacteristicError(object? sender, CharacteristicErrorEventArgs e) {
        // Only the not-a-write-characteristic status is forwarded; other statuses that arrive here
        // raise nothing.
        if (e.GattStatus == GATT_STATUS.GATT_NOT_WRITE_CHARACTERISTIC) {
            OnError(this,
                new UTIL.StateReportHandling.ErrorEventArgs(new UTIL.StateReportHandling.ErrorReport(
                    e.GattStatus,
                    e.ErrorMessage)));
        }
    }
    
    public override void Flush() {
        // Sending always starts at offset 0, so every byte in the buffer goes out, including any
        // that notifications appended. For a buffer holding 01 02 03, the log shows (0x) 01 02 03
        // and a 3-byte value is written.
        buffer.Position = 0;
        var data = new byte[buffer.Length];
        buffer.Read(data,0,(int)buffer.Length);
        string s = "(0x) ";
        foreach (var c in data) {
            s += c.ToString("X2") + " ";
        }
        
        Log.Debug(
            $"Characteristic:{_halCharacteristic.Id} - Transmitting Data({data.Length} Bytes): " + s);
        _halCharacteristic.Write(data);
        // Truncating to zero also moves the position back to 0, so the next Write starts a fresh
        // packet.
        buffer.SetLength(0);
    }
    
    public override int Read(byte[] buffer, int offset, int count) {
        // The parameter shadows the field, so the field is reached through this.
        return this.buffer.Read(buffer,offset,count);
    }

    public override long Seek(long offset, SeekOrigin origin) {
        return buffer.Seek(offset, origin);
    }

    public override void SetLength(long value) {
        buffer.SetLength(value);
    }

    public override void Write(byte[] buffer, int offset, int count) {
        this.buffer.Write(buffer,offset,count);
    }
}
