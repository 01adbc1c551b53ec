/*
 * Appends the count-prefixed (byte, UInt32) records of one chunk to Cache.DailyRides and returns a
 * state built from the last-chunk flag set at construction.
 */
using System;
using System.IO;
using PAL.RemoteDevices;
using SAL.BlueConnect.Cache;

namespace SAL.BlueConnect.IO.BlueControl.reader.Notifications
{
    class DailyRidesNotification : BlueControlNotificationBase
    {
        private bool _lastChunk;

        internal DailyRidesNotification(BlueControlNotificationType type, IOCache cache, bool lastChunk) : base(type, cache)
        {
            _lastChunk = lastChunk;
        }

        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            var br = new BinaryReader(stream);            

            // True whenever Position is above zero, as after BlueControlReader's 6-byte header:
            // with Length 20 this is 20 > 14.
            if (stream.Length > stream.Length - stream.Position)
            {
                var length = br.ReadByte();
                if (length == 0)
                    return new IOResponseState(_lastChunk);

                // Each record is 5 bytes, so a count of 3 reads 15. A short stream throws
                // EndOfStreamException after the earlier records were already added.
                for (int i = 0; i < length; i++)
                {
                    var daysAgo = br.ReadByte();
                    var ride = br.ReadUInt32();
                    var values = new Tuple<byte, uint>(daysAgo, ride);
                    Cache.DailyRides.Add(values);
                }
            }

            return new IOResponseState(_lastChunk);
        }
    }
}
