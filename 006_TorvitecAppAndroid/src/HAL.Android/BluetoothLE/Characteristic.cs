/*
 * Adapts one Android GATT characteristic to the HAL interface and works through its owning
 * Device's GATT connection. Writes and update switching start here. Their results come back
 * through Device's GATT callbacks, which find this object by UUID and call Changed or Written to
 * raise the events. Value holds the last changed value and stays null until the first change.
 */
using System;
using System.Linq;
using Android.Bluetooth;
using HAL.BluetoothLE;
using HAL.BluetoothLE.events;
using Java.Util;

namespace HAL.Android.BluetoothLE
{
    /// <summary>
    /// A GATT characteristic. Updates are switched through the client configuration descriptor,
    /// by indication where the characteristic indicates, else by notification.
    /// </summary>
    internal class Characteristic : ICharacteristic
    {
        private static readonly UUID ClientConfiguration = UUID.FromString("00002902-0000-1000-8000-00805f9b34fb");

        private readonly Device _device;
        private readonly BluetoothGattCharacteristic _native;

        public Characteristic(Device device, BluetoothGattCharacteristic native)
        {
            _device = device;
            _native = native;
            Id = CentralAdapter.ToGuid(native.Uuid);
        }

        public event EventHandler<CharacteristicEventArgs> OnValueUpdated = delegate { };
        public event EventHandler<CharacteristicEventArgs> OnWriteComplete = delegate { };
        public event EventHandler<CharacteristicErrorEventArgs> OnCharacteristicError = delegate { };

        public Guid Id { get; }
        public byte[] Value { get; private set; }
        public bool CanRead => (_native.Properties & GattProperty.Read) != 0;
        /// <summary>
        /// CanWrite is true for a write with or without response.
        /// </summary>
        public bool CanWrite => (_native.Properties & (GattProperty.Write | GattProperty.WriteNoResponse)) != 0;
        public bool CanUpdate => (_native.Properties & (GattProperty.Notify | GattProperty.Indicate)) != 0;

        public void StartUpdates()
        {
            // A characteristic that supports both modes gets indication, because the Indicate bit
            // is checked first.
            SetUpdates(true, (_native.Properties & GattProperty.Indicate) != 0
                ? BluetoothGattDescriptor.EnableIndicationValue.ToArray()
                : BluetoothGattDescriptor.EnableNotificationValue.ToArray());
        }

        public void StopUpdates()
        {
            SetUpdates(false, BluetoothGattDescriptor.DisableNotificationValue.ToArray());
        }

        private void SetUpdates(bool enable, byte[] descriptorValue)
        {
            // Enabling this locally only lets Android deliver changes to the callback; the
            // descriptor write is what tells the remote device to send them. Both calls need a
            // live connection, because Gatt is null otherwise.
            _device.Gatt.SetCharacteristicNotification(_native, enable);
            BluetoothGattDescriptor descriptor = _native.GetDescriptor(ClientConfiguration);
            descriptor.SetValue(descriptorValue);
            _device.Gatt.WriteDescriptor(descriptor);
        }

        /// <summary>
        /// The outcome arrives through OnWriteComplete; a write Android refuses to start is
        /// reported as not writable.
        /// </summary>
        public void Write(byte[] data)
        {
            _native.SetValue(data);
            // A false return means Android did not start the write, so the failure is raised here
            // at once.
            if (!_device.Gatt.WriteCharacteristic(_native))
                OnCharacteristicError(this, new CharacteristicErrorEventArgs(this, GATT_STATUS.GATT_NOT_WRITE_CHARACTERISTIC, _native, "Writing the characteristic could not be started"));
        }

        internal void Changed()
        {
            // The value is read from the native object, which holds the value that came with the
            // change.
            Value = _native.GetValue();
            OnValueUpdated(this, new CharacteristicEventArgs(this, GATT_STATUS.GATT_SUCCESS, _native));
        }

        internal void Written(GattStatus status)
        {
            // Android's status is passed on as a plain int, where 0 means success and any other
            // value is a platform error code.
            OnWriteComplete(this, new CharacteristicEventArgs(this, (int)status, _native));
        }

        public void Dispose()
        {
        }
    }
}
