/*
 * Exposes one BleDevice as a RemoteDevice whose receive queue and transmit stream are bound once
 * characteristics with the chosen rx and tx ids are discovered. Until then, and again after
 * Disconnect, RxQueue and TxStream return the shared empty placeholders; OnRxReady and OnTxReady
 * signal when real ones are in place. Connection, signal strength and advertisement events from
 * the device are re-raised here, and connection and signal events keep the device as sender.
 * Dispose detaches every handler the constructor attached but leaves the device itself alive.
 */
using System;
using System.IO;
using PAL.BluetoothStream.events;
using PAL.QueueHandling;
using PAL.RemoteDevices;
using PAL.Streaming;

namespace PAL.BluetoothStream;

class BleRemoteDevice : RemoteDevice {
    private readonly BleDevice _device;
    private          byte[]    _data;
    /// <summary>
    /// Kept in a field because a lambda can only be unsubscribed through the same delegate
    /// instance, and Dispose needs that instance.
    /// </summary>
    private readonly EventHandler<CharacteristicFoundEventArgs> _onCharacteristicFound;

    private NotifingQueue<MemoryStream> _rxQueue   = NotifingQueue<MemoryStream>.Empty;
    private NotifingStream              _txStream  = NotifingStream.Emtpy;
    private NotifingStream              _rxStream  = NotifingStream.Emtpy;

    public override event EventHandler<BroadcastEventArgs> OnBroadcastChanged   = delegate { };
    public override event EventHandler<int>                OnSignalStrengthChanged = delegate { };

    public override event EventHandler OnRxReady             = delegate { };
    public override event EventHandler OnTxReady             = delegate { };
    public override event EventHandler OnConnected           = delegate { };
    public override event EventHandler OnDisconnected        = delegate { };
    public override event EventHandler OnConnectFailed       = delegate { };

    internal BleRemoteDevice(BleDevice device, Guid rxId, Guid txId, byte[] advertisementData) {
        _device = device;
        _onCharacteristicFound = (sender, e) => {
            // The ids are checked in order, so if rx and tx are the same id, only the rx branch
            // runs and the queue is bound while the stream is not.
            if (e.Characteristic.Id == rxId) {
                _rxQueue = e.Characteristic.Queue;
                OnRxReady(this, EventArgs.Empty);
            }else if (e.Characteristic.Id == txId) {
                _txStream = e.Characteristic.Stream;
                OnTxReady(this, EventArgs.Empty);
            }
        };
        _device.OnCharacteristicFound += _onCharacteristicFound;

        _device.OnConnect += _device_OnConnect;
        _device.OnDisconnect += _device_OnDisconnect;
        _device.OnConnectFailed += _device_OnConnectFailed;
        _device.OnSignalStrengthChanged += _device_OnSignalStrengthChanged;
        _data = advertisementData;
        _device.OnAdvertisementChanged += _device_OnAdvertisementChanged;
    }

    public override NotifingQueue<MemoryStream> RxQueue {
        get {
            return _rxQueue;
        }
    }

    public override NotifingStream TxStream {
        get {
            return _txStream;
        }
    }

    public override NotifingStream RxStream {
        get {
            return _rxStream;
        }
    }

    public override Guid Id {
        get {
            return _device.Id;
        }
    }

    public override byte[] BroadcastData {
        get {
            return _data;
        }
        // Every assignment raises OnBroadcastChanged, even when the new array equals the old one;
        // advertisement updates from the device also arrive through this setter.
        set {
            _data = value;
            OnBroadcastChanged(this, new BroadcastEventArgs(_data));
        }
    }

    public override int SignalStrength {
        get {
            return _device.SignalStrength;
        }
    }

    public override void Connect() {
        _device.Connect();
    }

    public override void Disconnect() {
        // Because the bindings are reset here, callers holding RxQueue or TxStream must fetch them
        // again after the next discovery signals readiness.
        _device.Disconnect();
        _rxQueue   = NotifingQueue<MemoryStream>.Empty;
        _txStream  = NotifingStream.Emtpy;
    }


    public override void Dispose() {
        // These remove the handlers added in the constructor.
        _device.OnCharacteristicFound -= _onCharacteristicFound;
        _device.OnConnect -= _device_OnConnect;
        _device.OnDisconnect -= _device_OnDisconnect;
        _device.OnConnectFailed -= _device_OnConnectFailed;
        _device.OnSignalStrengthChanged -= _device_OnSignalStrengthChanged;
        _device.OnAdvertisementChanged -= _device_OnAdvertisementChanged;
    }

    private void _device_OnAdvertisementChanged(object? sender, byte[] e) {
        // Routed through the property setter so the change is also re-raised as
        // OnBroadcastChanged, with this object as sender.
        BroadcastData = e;
    }

    private void _device_OnConnect(object? sender, EventArgs e) {
        OnConnected(sender, e);
    }

    private void _device_OnDisconnect(object? sender, EventArgs e) {
        OnDisconnected(sender, e);
    }

    private void _device_OnConnectFailed(object? sender, EventArgs e) {
        OnConnectFailed(sender, e);
    }

    private void _device_OnSignalStrengthChanged(object? sender, int e) {
        OnSignalStrengthChanged(sender, e);
    }

    public override void Connect(int rate) {
        throw new NotSupportedException();
    }
}
