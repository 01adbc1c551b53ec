/*
 * A service on a Bluetooth LE device, with its identity, primary flag, owning device and
 * characteristic list, plus a discovery call and an event for each discovered characteristic.
 */
using System;
using System.Collections.Generic;
using HAL.BluetoothLE.events;

namespace HAL.BluetoothLE
{
    public interface IService : IDisposable
    {
        event EventHandler<CharacteristicDiscoveredEventArgs> OnCharacteristicDiscovered;

        Guid Id { get; }

        bool IsPrimary { get; }

        IDevice Device { get; }

        IList<ICharacteristic> Characteristics { get; }

        void DiscoverCharacteristics();
    }
}
