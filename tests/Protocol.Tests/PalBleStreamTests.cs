/*
 * Runs the BLE stack end to end against in-memory fakes of the hardware layer. The fake central
 * adapter is registered in DependencyService and reports one device. BleExplorer turns that device
 * into a RemoteDevice through a controller bound to the receive and transmit characteristic ids.
 * The fakes answer connect, service discovery and characteristic discovery at once, so both ready
 * events fire inside Connect. Notifications on the receive characteristic then reach RxQueue, and
 * bytes flushed on TxStream reach the transmit characteristic.
 */
using System;
using System.Collections.Generic;
using HAL.BluetoothLE;
using HAL.BluetoothLE.events;
using PAL.BluetoothStream;
using PAL.RemoteDevices;
using UTIL.DependencyService;

/// <summary>
/// The BLE chain as the Android adapter drives it: found device, connect, services and
/// characteristics discovered, then notifications in and writes out.
/// </summary>
public class PalBleStreamTests
{
    /// <summary>
    /// Fresh ids per run; the controller uses them to tell the receive characteristic from the
    /// transmit one.
    /// </summary>
    static readonly Guid RxId = Guid.NewGuid(), TxId = Guid.NewGuid();

    [Fact]
    public void RemoteDevice_DeliversNotificationsAndSendsWrites()
    {
        var rx = new HalFakeCharacteristic(RxId);
        var tx = new HalFakeCharacteristic(TxId);
        var device = new HalFakeDevice(new HalFakeService(rx, tx));
        var central = HalFakeCentralAdapter.Registered();

        // Hooked up before discovery starts, so the device reported below reaches OnDeviceFound;
        // found stays null otherwise.
        var controller = BleExplorer.Instance.AsRemoteDeviceController(RxId, TxId);
        RemoteDevice found = null;
        controller.OnDeviceFound += (s, e) => found = e.Device;
        BleExplorer.Instance.StartDiscovery("669a9001-0008-968f-e311-6050405558b3");
        // The fake's scan methods do nothing, so the device appears only when Report raises the
        // discovery event.
        central.Report(device);
        BleExplorer.Instance.StopDiscovery();
        int ready = 0;
        found.OnRxReady += (s, e) => ready++;
        found.OnTxReady += (s, e) => ready++;
        found.Connect();
        // One ready event each for receive and transmit, both raised during Connect because every
        // fake step raises its events synchronously.
        Assert.Equal(2, ready);

        var received = 0;
        var errors = new List<int>();
        found.RxQueue.OnDataReceived += (s, e) => received++;
        found.RxQueue.OnError += (s, e) => errors.Add(e.Error.Code);
        rx.Notify(new byte[] { 1, 2, 3 });
        // A notification with a non-success GATT status goes to OnError with that status as its
        // code and is not queued, so only the first notification is counted and queued.
        rx.Notify(new byte[] { 4 }, GATT_STATUS.GATT_INSUF_AUTHENTICATION);
        Assert.Equal(1, received);
        Assert.Equal(new byte[] { 1, 2, 3 }, Assert.Single(found.RxQueue).ToArray());
        Assert.Equal(new[] { GATT_STATUS.GATT_INSUF_AUTHENTICATION }, errors);

        var sent = 0;
        found.TxStream.OnDataSend += (s, e) => sent++;
        // By the time Flush returns, the two bytes have reached the characteristic as one write,
        // whose completion is reported once through OnDataSend.
        found.TxStream.Write(new byte[] { 9, 8 }, 0, 2);
        found.TxStream.Flush();
        Assert.Equal(new byte[] { 9, 8 }, Assert.Single(tx.Written));
        Assert.Equal(1, sent);
    }
}

/// <summary>
/// Fake adapter: scanning is a no-op, Report raises discovery, and connecting or disconnecting
/// raises its event at once. Every event starts with an empty delegate, so raising it needs no null
/// check.
/// </summary>
public class HalFakeCentralAdapter : ICentralAdapter
{
    public event EventHandler<DeviceDiscoveredEventArgs> OnDeviceDiscovered = delegate { };
    public event EventHandler<DeviceConnectionEventArgs> OnDeviceConnected = delegate { };
    public event EventHandler<DeviceConnectionEventArgs> OnDeviceDisconnected = delegate { };
    public event EventHandler<DeviceConnectionEventArgs> OnDeviceFailedToConnect = delegate { };
    public event EventHandler OnScanTimeoutElapsed = delegate { };

    /// <summary>
    /// BleExplorer takes the adapter once per process, so all tests share one registration.
    /// </summary>
    public static HalFakeCentralAdapter Registered()
    {
        // The lock keeps registration and lookup together when several callers arrive at once.
        lock (typeof(HalFakeCentralAdapter))
        {
            // If DependencyService refuses the registration with UnauthorizedAccessException, the
            // refusal is ignored and the instance it already holds is returned; the cast throws if
            // that is not this fake.
            try { DependencyService.Register<ICentralAdapter, HalFakeCentralAdapter>(true); }
            catch (UnauthorizedAccessException) { }
            return (HalFakeCentralAdapter)DependencyService.Get<ICentralAdapter>();
        }
    }

    public void Report(IDevice device) => OnDeviceDiscovered(this, new DeviceDiscoveredEventArgs(device));
    public void StartScanningForDevices(params string[] serviceUuids) { }
    public void StopScanningForDevices() { }
    /// <summary>
    /// Connecting always succeeds at once; OnDeviceFailedToConnect is never raised.
    /// </summary>
    public void ConnectToDevice(IDevice device) => OnDeviceConnected(this, new DeviceConnectionEventArgs(device));
    public void DisconnectDevice(IDevice device) => OnDeviceDisconnected(this, new DeviceConnectionEventArgs(device));
}

public class HalFakeDevice : IDevice
{
    public HalFakeDevice(params IService[] services) => Services = services;
    public event EventHandler<ServiceDiscoveredEventArgs> OnServiceDiscovered = delegate { };
    public event EventHandler<int> OnSignalStrengthChanged = delegate { };
    public event EventHandler<byte[]> OnBroadcastDataChanged = delegate { };
    public Guid Id { get; } = Guid.NewGuid();
    public string Name => "fake";
    public int Rssi { get; set; }
    public byte[] ScanRecord { get; set; }
    public IList<IService> Services { get; }
    public object NativeDevice => null;
    /// <summary>
    /// Raises one discovery event per service, synchronously, in list order.
    /// </summary>
    public void DiscoverServices() { foreach (var s in Services) OnServiceDiscovered(this, new ServiceDiscoveredEventArgs(s)); }
    public void Disconnect() { }
    public void Dispose() { }
}

public class HalFakeService : IService
{
    public HalFakeService(params ICharacteristic[] characteristics) => Characteristics = characteristics;
    public event EventHandler<CharacteristicDiscoveredEventArgs> OnCharacteristicDiscovered = delegate { };
    public Guid Id { get; } = Guid.NewGuid();
    public bool IsPrimary => true;
    public IDevice Device => null;
    public IList<ICharacteristic> Characteristics { get; }
    /// <summary>
    /// Raises one discovery event per characteristic, synchronously, which is what lets Connect
    /// finish with both characteristics ready.
    /// </summary>
    public void DiscoverCharacteristics() { foreach (var c in Characteristics) OnCharacteristicDiscovered(this, new CharacteristicDiscoveredEventArgs(c)); }
    public void Dispose() { }
}

public class HalFakeCharacteristic : ICharacteristic
{
    public HalFakeCharacteristic(Guid id) => Id = id;
    public event EventHandler<CharacteristicEventArgs> OnValueUpdated = delegate { };
    public event EventHandler<CharacteristicEventArgs> OnWriteComplete = delegate { };
    public event EventHandler<CharacteristicErrorEventArgs> OnCharacteristicError = delegate { };
    public Guid Id { get; }
    public byte[] Value { get; private set; }
    public bool CanRead => true;
    public bool CanWrite => true;
    public bool CanUpdate => true;
    public List<byte[]> Written { get; } = new List<byte[]>();
    /// <summary>
    /// Value is set before the event fires, so handlers reading it see the new bytes; status goes
    /// into the event args and defaults to 0.
    /// </summary>
    public void Notify(byte[] value, int status = 0) { Value = value; OnValueUpdated(this, new CharacteristicEventArgs(this, status, null)); }
    public void StartUpdates() { }
    public void StopUpdates() { }
    /// <summary>
    /// Records each write as its own entry and reports success at once.
    /// </summary>
    public void Write(byte[] data) { Written.Add(data); OnWriteComplete(this, new CharacteristicEventArgs(this, GATT_STATUS.GATT_SUCCESS, null)); }
    public void Dispose() { }
}
