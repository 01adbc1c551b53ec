/*
 * Event data carrying one discovered characteristic, set once in the constructor and read-only to
 * outside code.
 */
using System;

namespace HAL.BluetoothLE.events
{
    public class CharacteristicDiscoveredEventArgs : EventArgs
    {
        public ICharacteristic Characteristic { get; private set; }

        public CharacteristicDiscoveredEventArgs(ICharacteristic characteristic)
        {
            Characteristic = characteristic;
        }
    }
}
