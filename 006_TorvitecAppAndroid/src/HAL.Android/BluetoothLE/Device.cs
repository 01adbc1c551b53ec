/*
 * Represents a remote BLE device and acts as its own GATT callback, so every connection, service
 * and characteristic event of its link lands here. CentralAdapter creates the device on first
 * sight and feeds advertisements to it through Advertised. Connect opens the GATT link, and state
 * changes then become the adapter's connected, disconnected or failed events. DiscoverServices
 * must follow a successful connect. The services found replace Services and are searched by UUID
 * to route characteristic changes and write results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Bluetooth;
using Android.Content;
using HAL.BluetoothLE;
using HAL.BluetoothLE.events;

namespace HAL.Android.BluetoothLE
{
    /// <summary>
    /// A remote device seen by the scanner; it is its own GATT callback. The id is the MAC
    /// address in the last six bytes of a Guid.
    /// </summary>
    internal class Device : BluetoothGattCallback, IDevice
    {
        private readonly CentralAdapter _central;
        private readonly BluetoothDevice _native;
        private bool _connected;

        public Device(CentralAdapter central, BluetoothDevice native)
        {
            _central = central;
            _native = native;
            // Colons are stripped so the 12 hex digits form the last Guid group. For example,
            // AA:BB:CC:DD:EE:FF gives 00000000-0000-0000-0000-aabbccddeeff.
            Id = Guid.Parse("00000000-0000-0000-0000-" + native.Address.Replace(":", ""));
        }

        public event EventHandler<ServiceDiscoveredEventArgs> OnServiceDiscovered = delegate { };
        public event EventHandler<int> OnSignalStrengthChanged = delegate { };
        public event EventHandler<byte[]> OnBroadcastDataChanged = delegate { };

        public Guid Id { get; }
        public string Name => _native.Name;
        public int Rssi { get; set; }
        public byte[] ScanRecord { get; set; }
        public IList<IService> Services { get; private set; } = new List<IService>();
        public object NativeDevice => _native;

        internal BluetoothGatt Gatt { get; private set; }

        internal void Advertised(int rssi, byte[] scanRecord)
        {
            ScanRecord = scanRecord;
            // Broadcast data is raised on every advertisement, while the signal event fires only
            // when the RSSI differs from the stored value.
            OnBroadcastDataChanged(this, scanRecord);
            // Rssi starts at 0, so the first advertisement raises the signal event unless it
            // reports exactly 0.
            if (rssi != Rssi)
            {
                Rssi = rssi;
                OnSignalStrengthChanged(this, rssi);
            }
        }

        internal void Connect(Context context, bool autoConnect)
        {
            // ConnectGatt returns at once; the outcome arrives later in OnConnectionStateChange.
            Gatt = _native.ConnectGatt(context, autoConnect, this);
        }

        public void DiscoverServices()
        {
            // This call needs a live link, because Gatt is null before Connect and after a
            // disconnect.
            Gatt.DiscoverServices();
        }

        public void Disconnect()
        {
            Gatt?.Disconnect();
        }

        /// <summary>
        /// A device that drops without having been connected failed to connect.
        /// </summary>
        public override void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState)
        {
            if (newState == ProfileState.Connected)
            {
                _connected = true;
                _central.Connected(this);
            }
            else if (newState == ProfileState.Disconnected)
            {
                // Closing releases the Android GATT client. Clearing Gatt makes a later Disconnect
                // do nothing until the next Connect.
                gatt.Close();
                Gatt = null;
                // _connected tells a dropped established link apart from a connect attempt that
                // never succeeded.
                if (_connected)
                {
                    _connected = false;
                    _central.Disconnected(this);
                }
                else
                {
                    _central.FailedToConnect(this, status);
                }
            }
        }

        public override void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status)
        {
            // Each discovery builds new Service objects, each with its own new characteristic
            // wrappers. Wrappers from an earlier discovery no longer receive changes, because Find
            // searches only this list.
            Services = gatt.Services.Select(service => (IService)new Service(this, service)).ToList();
            foreach (IService service in Services)
                OnServiceDiscovered(this, new ServiceDiscoveredEventArgs(service));
        }

        public override void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
        {
            Find(characteristic)?.Changed();
        }

        public override void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
        {
            Find(characteristic)?.Written(status);
        }

        private Characteristic Find(BluetoothGattCharacteristic characteristic)
        {
            Guid id = CentralAdapter.ToGuid(characteristic.Uuid);
            // Matching is by UUID only, so when two services hold characteristics with the same
            // UUID, the first one in service order gets the event.
            return Services.SelectMany(service => service.Characteristics).OfType<Characteristic>().FirstOrDefault(c => c.Id == id);
        }
    }
}
