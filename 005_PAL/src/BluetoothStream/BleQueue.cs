/*
 * Adapts one HAL characteristic to a notifying queue of MemoryStream packets. Each successful
 * value update is wrapped in its own stream, enqueued, and then announced through OnDataReceived.
 * Write completions become OnDataSend, and a failed GATT status on either path becomes OnError,
 * carrying a status and message instead of data. Handlers are attached only for the capabilities
 * the characteristic reports, and Dispose detaches the same set before disposing the
 * characteristic.
 */
using System;
using System.IO;
using HAL.BluetoothLE;
using HAL.BluetoothLE.events;
using PAL.QueueHandling;
using UTIL.StateReportHandling;

namespace PAL.BluetoothStream;

public class BleQueue : NotifingQueue<MemoryStream> {
    /// <summary>
    /// Built by the private constructor with no characteristic, so StartUpdates does nothing on it
    /// because of the null-conditional call.
    /// </summary>
    public static readonly BleQueue EmptyBle = new BleQueue();
    
    private readonly ICharacteristic _characteristic;

    public override event EventHandler OnDataReceived = delegate { };
    public override event EventHandler<UTIL.StateReportHandling.ErrorEventArgs>? OnError = delegate { };
    public override event EventHandler OnDataSend = delegate { };

    private BleQueue() {
    }
    
    internal BleQueue(ICharacteristic characteristic) {
        _characteristic = characteristic;
    
        _characteristic.OnCharacteristicError += Characteristic_OnCharacteristicError;
        if (_characteristic.CanUpdate) {
            _characteristic.OnValueUpdated += Characteristic_OnValueUpdated;
        }

        if (_characteristic.CanWrite) {
            _characteristic.OnWriteComplete += Characteristic_OnWriteComplete;
        }
    }

    private void Characteristic_OnWriteComplete(object? sender, CharacteristicEventArgs e) {
        if (e.GattStatus != GATT_STATUS.GATT_SUCCESS) {
            OnError(this,
                new UTIL.StateReportHandling.ErrorEventArgs(new ErrorReport(e.GattStatus,
                    "Error while writing Value")));
            return;
        }
        OnDataSend(this,EventArgs.Empty);
    }

    private void Characteristic_OnValueUpdated(object? sender, CharacteristicEventArgs e) {
        if (e.GattStatus != GATT_STATUS.GATT_SUCCESS) {
            OnError(this,
                new UTIL.StateReportHandling.ErrorEventArgs(new ErrorReport(e.GattStatus,
                    "Error while receiving updated Value")));
            return;
        }

        // Each notification becomes one queue entry, so a 20-byte value reaches a consumer as one
        // 20-byte stream and is not merged with the next value.
        MemoryStream stream = new MemoryStream(e.Characteristic.Value);
        Enqueue(stream);
        OnDataReceived(this,EventArgs.Empty);
    }

    private void Characteristic_OnCharacteristicError(object? sender, CharacteristicErrorEventArgs e) {
        // Only the not-a-write-characteristic status is forwarded; any other status that reaches
        // this handler raises nothing.
        if (e.GattStatus == GATT_STATUS.GATT_NOT_WRITE_CHARACTERISTIC) {
            OnError(this,
                new UTIL.StateReportHandling.ErrorEventArgs(new ErrorReport(e.GattStatus, e.ErrorMessage)));
        }
    }

    public override void StartUpdates() {
        _characteristic?.StartUpdates();
    }

    public override void Dispose() {
        // Base cleanup runs first. Updates are then stopped before their handler is removed, under
        // the same capability flags the constructor checked.
        base.Dispose();
        if (_characteristic.CanUpdate) {
            _characteristic.StopUpdates();
            _characteristic.OnValueUpdated -= Characteristic_OnValueUpdated;
        }
        if (_characteristic.CanWrite) {
            _characteristic.OnWriteComplete -= Characteristic_OnWriteComplete;
        }
        _characteristic.OnCharacteristicError -= Characteristic_OnCharacteristicError;
        _characteristic.Dispose();
    }
}
