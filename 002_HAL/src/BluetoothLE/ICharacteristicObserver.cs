/*
 * Observer for a characteristic that takes new values and can pause and resume its queue handling.
 */
using System;
using HAL.BluetoothLE.events;

namespace HAL.BluetoothLE
{
    public interface ICharacteristicObserver : IDisposable
    {
        void StopQueueHandling();

        void ContinueQueueHandling();

        void ValueUpdate(byte[] value);
    }
}
