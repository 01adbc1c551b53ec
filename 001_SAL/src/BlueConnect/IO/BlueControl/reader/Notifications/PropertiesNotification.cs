/*
 * Appends one chunk of (byte key, Int16 value) entries to Cache.DeviceProperties and returns a
 * state built from the chunk's last-chunk flag.
 */
using System.Collections.Generic;
using System.IO;
using PAL.RemoteDevices;
using SAL.BlueConnect.Cache;

namespace SAL.BlueConnect.IO.BlueControl.reader.Notifications
{
    class PropertiesNotification : BlueControlNotificationBase
    {
        private bool _lastChunk;

        public PropertiesNotification(BlueControlNotificationType type, IOCache cache, bool lastChunk) : base(type, cache)
        {
            _lastChunk = lastChunk;
        }

        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            var br = new BinaryReader(stream);
            
            // Holds only when Position is past zero; a stream at offset 0 yields no entries but
            // still returns the flag.
            if (stream.Length > stream.Length - stream.Position)
            {
                var length = br.ReadByte();
                if (length == 0)
                    return new IOResponseState(_lastChunk);

                for (int i = 0; i < length; i++)
                {
                    var key = br.ReadByte();
                    // Signed and little-endian, so bytes FF FF give -1; each entry is 3 bytes
                    // including the key.
                    var value = br.ReadInt16();
                    var kvPair = new KeyValuePair<byte, short>(key, value);
                    
                    Cache.DeviceProperties.Add(kvPair);
                }
            }

            return new IOResponseState(_lastChunk);
        }
    }
}
