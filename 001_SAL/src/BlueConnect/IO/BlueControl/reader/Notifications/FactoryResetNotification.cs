/*
 * Reads one chunk of count-prefixed pairs of little-endian UInt32 values into
 * Cache.ServiceFactoryResetData and returns a state from the flag that marks the _END chunk.
 */
using System.Collections.Generic;
using System.IO;
using PAL.RemoteDevices;
using SAL.BlueConnect.Cache;

namespace SAL.BlueConnect.IO.BlueControl.reader.Notifications
{
    class FactoryResetNotification : BlueControlNotificationBase
    {
        private bool _lastChunk;

        internal FactoryResetNotification(BlueControlNotificationType type, IOCache cache, bool lastChunk) : base(type, cache)
        {
            _lastChunk = lastChunk;
        }

        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            var br = new BinaryReader(stream);

            if (stream.Length > stream.Length - stream.Position)
            {
                var length = br.ReadByte();
                // A zero count reads nothing more but returns the same flag as a filled chunk.
                if (length == 0)
                    return new IOResponseState(_lastChunk);

                // Each pair is 8 bytes, so a count of 2 consumes 16 bytes after the count byte.
                for (int i = 0; i < length; i++)
                {
                    var key = br.ReadUInt32();
                    var value = br.ReadUInt32();

                    var kvPair = new KeyValuePair<uint, uint>(key, value);
                    Cache.ServiceFactoryResetData.Add(kvPair);
                }
            }

            return new IOResponseState(_lastChunk);
        }
    }
}
