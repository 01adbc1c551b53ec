/*
 * Appends one chunk of count-prefixed 9-byte records (a byte key, two signed Int16 values and a
 * UInt32) to Cache.ServicePropertyHistory as tuples in wire order. It returns a state from the
 * last-chunk flag.
 */
using System;
using System.IO;
using PAL.RemoteDevices;
using SAL.BlueConnect.Cache;

namespace SAL.BlueConnect.IO.BlueControl.reader.Notifications
{
    class ServicePropertyHistoryNotification : BlueControlNotificationBase
    {
        private bool _lastChunk;

        public ServicePropertyHistoryNotification(BlueControlNotificationType type, IOCache cache, bool lastChunk) : base(type, cache)
        {
            _lastChunk = lastChunk;

        }

        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            var br = new BinaryReader(stream);

            if (stream.Length > stream.Length - stream.Position)
            {
                var length = br.ReadByte();
                if (length == 0)
                    return new IOResponseState(_lastChunk);

                // Each record is 9 bytes, so a count of 2 reads 18. Min and max are stored as
                // read, with no check that min does not exceed max.
                for (int i = 0; i < length; i++)
                {
                    var key = br.ReadByte();
                    var min = br.ReadInt16();
                    var max = br.ReadInt16();
                    var value = br.ReadUInt32();
                    var historyData = new Tuple<byte, short, short, uint>(key, min, max, value);				
                    Cache.ServicePropertyHistory.Add(historyData);
                }
            }

            return new IOResponseState(_lastChunk);
        }
    }
}
