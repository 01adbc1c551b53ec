/*
 * Adapts BleExplorer to the generic RemoteDeviceController. Every BleDevice the explorer reports
 * is wrapped as a RemoteDevice bound to this controller's rx and tx characteristic ids, stored in
 * a disposable collection and announced again. Scan completion is passed straight through as
 * OnDiscoverFinished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PAL.BluetoothStream.events;
using PAL.RemoteDevices;
using PAL.RemoteDevices.events;
using UTIL.Helper;

namespace PAL.BluetoothStream;

public class BleRemoteDeviceController : RemoteDeviceController {
    private readonly BleExplorer _explorer;

    private readonly Guid rxCharId, txCharId;

    private IList<RemoteDevice> _devices = new DisposableCollection<RemoteDevice>();

    public override event EventHandler<RemoteDeviceEventArgs> OnDeviceFound = delegate { };
    public override event EventHandler                        OnDiscoverFinished = delegate { };


    public BleRemoteDeviceController(BleExplorer explorer, Guid rxId, Guid txId) {
        _explorer = explorer;
        rxCharId  = rxId;
        txCharId  = txId;

        // Found devices are added to Devices and reported through OnDeviceFound.
        _explorer.OnDeviceFound += (sender, e) => {
            // The device's current advertisement is passed in as the initial broadcast data.
            var nDevice = e.Device.AsRemoteDevice(rxCharId, txCharId, e.Device.Advertisement);
            _devices.Add(nDevice);
            e.Device.OnAdvertisementChanged += Device_OnAdvertisementChanged;
            OnDeviceFound(sender, new RemoteDeviceEventArgs(nDevice));
        };

        _explorer.OnScanFinished += (sender, e) => {
            OnDiscoverFinished(sender, e);
        };
    }

    public override IList<RemoteDevice> Devices {
        get {
            return _devices;
        }
    }

    /// <summary>
    /// Falls back to RemoteDevice.Empty instead of null when no device matches.
    /// </summary>
    public override RemoteDevice DeviceById(Guid id) {
        var dev = Devices.Where(d => d.Id == id).FirstOrDefault();
        if (dev == null)
            return RemoteDevice.Empty;
        return dev;
    }

    private void Device_OnAdvertisementChanged(object? sender, byte[] e) {
        foreach (var remoteDevice in Devices) {
            // Matches by reference against the event sender; entries that are not equal to it are
            // left unchanged.
            if (remoteDevice == sender) {
                remoteDevice.BroadcastData = e;
            }
        }
        
    }

    public override void StartDiscovery() {
        // Limits the scan to one fixed service id; StopDiscovery or the explorer's scan timeout
        // ends it.
        _explorer.StartDiscovery("669a9001-0008-968f-e311-6050405558b3");
    }

    public override void StopDiscovery() {
        _explorer.StopDiscovery();
    }
}
