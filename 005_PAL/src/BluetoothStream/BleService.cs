/*
 * Wraps one HAL service for a BleDevice. StartScan asks the service for its characteristics, and
 * each discovery is wrapped in a BleCharacteristic and reported with the parent device and this
 * service attached. Dispose detaches from the HAL service, then disposes and clears the
 * characteristics it holds.
 */
using System;
using System.Collections.Generic;
using HAL.BluetoothLE;
using HAL.BluetoothLE.events;
using PAL.BluetoothStream.events;

namespace PAL.BluetoothStream;

public class BleService : IDisposable {
    /// <summary>
    /// Placeholder built without a HAL service or a parent device.
    /// </summary>
    public static BleService Empty = new BleService();

    public Guid Id {
        get {
            return _hal_Service.Id;
        }
    }
    
    public readonly BleDevice ParentDevice; 
    private readonly IService _hal_Service;
    private IList<BleCharacteristic> characteristics;


    public event EventHandler<CharacteristicFoundEventArgs> OnCharacteristicFound =
        delegate { };

    private BleService() {
    }


    internal BleService(BleDevice device, IService _hal_service) {
        ParentDevice = device;
        _hal_Service = _hal_service;
        characteristics = new List<BleCharacteristic>();
        _hal_Service.OnCharacteristicDiscovered += Service_OnCharacteristicDiscovered;
    }

    internal void StartScan() {
        // Results arrive through the discovery event subscribed in the constructor, not as a
        // return value.
        _hal_Service.DiscoverCharacteristics();
    }

    private void Service_OnCharacteristicDiscovered(object? sender, CharacteristicDiscoveredEventArgs e) {
        var nCharacteristic = new BleCharacteristic( this, e.Characteristic);
        OnCharacteristicFound(this, new CharacteristicFoundEventArgs(ParentDevice, this, nCharacteristic));
    }

  

    public void Dispose() {
        _hal_Service.OnCharacteristicDiscovered -= Service_OnCharacteristicDiscovered;
        foreach (var characteristic in characteristics) {
            characteristic.Dispose();
        }

        characteristics.Clear();
    }
}
