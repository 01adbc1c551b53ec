/*
 * Adapts an Android GATT service and wraps all of its characteristics at construction, because
 * Android delivers them together with service discovery. DiscoverCharacteristics starts no GATT
 * operation; it synchronously raises the discovered event for each wrapped characteristic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Bluetooth;
using HAL.BluetoothLE;
using HAL.BluetoothLE.events;

namespace HAL.Android.BluetoothLE
{
    /// <summary>
    /// A GATT service; Android discovers its characteristics together with the services.
    /// </summary>
    internal class Service : IService
    {
        private readonly BluetoothGattService _native;

        public Service(Device device, BluetoothGattService native)
        {
            _native = native;
            Device = device;
            Id = CentralAdapter.ToGuid(native.Uuid);
            // Each characteristic gets the owning Device, whose GATT link it uses for writes and
            // update switching.
            Characteristics = native.Characteristics.Select(c => (ICharacteristic)new Characteristic(device, c)).ToList();
        }

        public event EventHandler<CharacteristicDiscoveredEventArgs> OnCharacteristicDiscovered = delegate { };

        public Guid Id { get; }
        /// <summary>
        /// Any other service type, such as secondary, reports false.
        /// </summary>
        public bool IsPrimary => _native.Type == GattServiceType.Primary;
        public IDevice Device { get; }
        public IList<ICharacteristic> Characteristics { get; }

        public void DiscoverCharacteristics()
        {
            foreach (ICharacteristic characteristic in Characteristics)
                OnCharacteristicDiscovered(this, new CharacteristicDiscoveredEventArgs(characteristic));
        }

        public void Dispose()
        {
        }
    }
}
