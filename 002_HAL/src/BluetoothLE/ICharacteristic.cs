using System;
using HAL.BluetoothLE.events;

namespace HAL.BluetoothLE
{
    /// <summary>
    /// One GATT characteristic of a service. Received values arrive through OnValueUpdated once
    /// StartUpdates was called; a Write is confirmed through OnWriteComplete.
    /// </summary>
    public interface ICharacteristic : IDisposable
    {
        event EventHandler<CharacteristicEventArgs> OnValueUpdated;

        event EventHandler<CharacteristicEventArgs> OnWriteComplete;

        event EventHandler<CharacteristicErrorEventArgs> OnCharacteristicError;

        Guid Id { get; }

        /// <summary>
        /// The last value read or notified.
        /// </summary>
        byte[] Value { get; }

        bool CanRead { get; }

        bool CanWrite { get; }

        /// <summary>
        /// True when the characteristic can notify or indicate.
        /// </summary>
        bool CanUpdate { get; }

        void StartUpdates();

        void StopUpdates();

        void Write(byte[] data);
    }
}
