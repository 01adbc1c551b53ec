/*
 * Keeps one central adapter from the dependency service inside a lazily created singleton that
 * runs BLE scans and builds a BleDevice for each discovery. StartDiscovery clears Devices and
 * subscribes to discovery events before it scans. StopDiscovery or the adapter's scan timeout
 * unsubscribes again, and the timeout also raises OnScanFinished. Each new device gets the
 * explorer's service and characteristic forwarders, so OnServiceFound and OnCharacteristicFound
 * report results from every device found since the last clear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HAL.BluetoothLE;
using HAL.BluetoothLE.events;
using PAL.BluetoothStream.events;
using PAL.RemoteDevices;
using UTIL.DependencyService;

namespace PAL.BluetoothStream;

public class BleExplorer {
    private static BleExplorer? _singleton;

    /// <summary>
    /// The instance is created on first access, and every later access returns that same instance
    /// and its adapter subscription.
    /// </summary>
    public static BleExplorer Instance {
        get {
            if (_singleton == null) {
                _singleton = new BleExplorer();
            }

            return _singleton;
        }
    }

    public IList<BleDevice> Devices { get; private set; }

    public event EventHandler<DeviceFoundEventArgs> OnDeviceFound = delegate { };
    public event EventHandler OnScanFinished = delegate { };
    public event EventHandler<ServiceFoundEventArgs> OnServiceFound = delegate { };
    public event EventHandler<CharacteristicFoundEventArgs> OnCharacteristicFound = delegate { };

    private ICentralAdapter _hal_Central;

    private BleExplorer() {
        Devices = new List<BleDevice>();
        _hal_Central = DependencyService.Get<ICentralAdapter>();

        // This handler is subscribed once for the explorer's lifetime, unlike the discovery
        // handler, which is attached for each scan.
        _hal_Central.OnScanTimeoutElapsed += BleAdapter_OnScanTimeoutElapsed;
    }

    public RemoteDeviceController AsRemoteDeviceController(Guid rxCharacteristicId, Guid txCharacteristicId) {
        return new BleRemoteDeviceController(this, rxCharacteristicId, txCharacteristicId);
    }

    public void StartDiscovery(params string[] serviceIds) {
        // Devices from an earlier scan are dropped, so DeviceById only finds devices seen since
        // this call.
        Devices.Clear();
        _hal_Central.OnDeviceDiscovered += BleAdapter_OnDeviceDiscovered;        
        _hal_Central.StartScanningForDevices(serviceIds);
    }

    public void StopDiscovery() {
        _hal_Central.OnDeviceDiscovered -= BleAdapter_OnDeviceDiscovered;
        _hal_Central.StopScanningForDevices();
    }

    /// <summary>
    /// Returns BleDevice.Empty rather than null when no device has the id; if an id appears twice,
    /// the first match wins.
    /// </summary>
    public BleDevice DeviceById(Guid id) {
        var dev = Devices.Where(d => d.Id == id).FirstOrDefault();
        if (dev == null)
            return BleDevice.Empty;
        return dev;
    }

    private void BleAdapter_OnDeviceDiscovered(object sender, DeviceDiscoveredEventArgs e) {
        var nDevice = new BleDevice(_hal_Central, e.Device);
        nDevice.OnServiceFound += Device_OnServiceFound;
        nDevice.OnCharacteristicFound += Service_OnCharacteristicFound;
        Devices.Add(nDevice);

        OnDeviceFound(this,new DeviceFoundEventArgs(nDevice));
    }

    private void BleAdapter_OnScanTimeoutElapsed(object? sender, EventArgs e) {
        _hal_Central.OnDeviceDiscovered -= BleAdapter_OnDeviceDiscovered;
        OnScanFinished(this,EventArgs.Empty);
    }
    
    private void Device_OnServiceFound(object? sender,ServiceFoundEventArgs e) {
        OnServiceFound(sender,e);
    }
    
    private void Service_OnCharacteristicFound(object? sender, CharacteristicFoundEventArgs e) {
        OnCharacteristicFound(sender, e);
    }
}
