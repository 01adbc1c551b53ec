/*
 * Appends one chunk of count-prefixed 5-byte records to Cache.ServiceData and returns a state from
 * the last-chunk flag.
 */
using System.Collections.Generic;
using System.IO;
using PAL.RemoteDevices;
using SAL.BlueConnect.Cache;

namespace SAL.BlueConnect.IO.BlueControl.reader.Notifications
{
    class ServiceNotification : BlueControlNotificationBase
    {
        private bool _lastChunk;

        internal ServiceNotification(BlueControlNotificationType type, IOCache cache, bool lastChunk) : base(type, cache)
        {
            _lastChunk = lastChunk;
        }

        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            var br = new BinaryReader(stream);

            if (stream.Length > stream.Length - stream.Position)
            {
                // A zero count returns before the loop with the same flag.
                var length = br.ReadByte();
                if (length == 0)
                    return new IOResponseState(_lastChunk);

                for (int i = 0; i < length; i++)
                {
                    // On the wire each record is a UInt32 followed by a byte; the pair is stored
                    // with that byte as Key and the UInt32 as Value.
                    var key = br.ReadUInt32();
                    var value = br.ReadByte();
                    var kvPair = new KeyValuePair<byte, uint>(value, key);
                    Cache.ServiceData.Add(kvPair);
                }
            }

            return new IOResponseState(_lastChunk);
        }
    }
}
