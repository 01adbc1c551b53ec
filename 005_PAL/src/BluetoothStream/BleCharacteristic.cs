/*
 * Wraps one HAL characteristic together with a BleQueue and a BleStream built on that same
 * characteristic, and keeps a shared Empty instance. On Empty, the Queue and Stream getters hand
 * back their own empty counterparts instead of the unset fields. Dispose disposes the queue and
 * the stream, then drops the characteristic reference.
 */
using HAL.BluetoothLE;
using PAL.QueueHandling;
using System;
using System.Collections.Generic;
using UTIL.Helper;
using UTIL.Logging;

namespace PAL.BluetoothStream
{
    public class BleCharacteristic : IDisposable
    {
        public static BleCharacteristic Empty = new BleCharacteristic();

        public readonly BleService ParentService;
        private ICharacteristic _characteristic;
        private BleQueue _queue;
        private BleStream _stream;
        /// <summary>
        /// Reads straight through _characteristic, so it needs a live instance: neither Empty nor
        /// one that has been disposed, because Dispose sets the field to null.
        /// </summary>
        public Guid Id => _characteristic.Id;

        public BleQueue Queue
        {
            get
            {
                // This is a reference comparison, since the class declares no operator ==. It is
                // what stops Empty from returning its null _queue.
                if (this == Empty)
                    return BleQueue.EmptyBle;
                Log.Debug($"EmptyBle HashCode: {BleQueue.EmptyBle.GetHashCode()}");
                Log.Debug($"Empty HashCode: {NotifingQueue<System.IO.MemoryStream>.Empty.GetHashCode()}");
                return _queue;
            }
        }

        public BleStream Stream
        {
            get
            {
                if (this == Empty)
                    return BleStream.Empty;
                return _stream;
            }
        }
        private BleCharacteristic()
        {

        }

        /// <summary>
        /// The queue and the stream are each built on the same characteristic, and both live until
        /// Dispose.
        /// </summary>
        internal BleCharacteristic(BleService service, ICharacteristic characteristic)
        {
            ParentService = service;
            _characteristic = characteristic;
            _queue = new BleQueue(characteristic);
            _stream = new BleStream(characteristic); 
        }

        public void Dispose()
        {
            _queue.Dispose();
            _stream.Dispose();
            _characteristic = null;
        }
    }
}
