/*
 * Reads a chunk of device properties and appends each id and value pair to the cache's
 * DeviceProperties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PAL.RemoteDevices;
using PAL.Streaming;
using SAL.BlueConnect.Cache;
using UTIL.StateReportHandling;

namespace SAL.BlueConnect.IO.Signed.reader.Notifications
{
    class PropertyListItem : SignedNotificationBase
    {
        private bool _lastChunk;
        public PropertyListItem(IOCache cache, bool lastChunk, SignedNotificationType type) : base(type, cache)
        {
            _lastChunk = lastChunk;
        }

        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            BinaryReader inReader = new BinaryReader(stream);
            // Holds only when stream.Position > 0.
            if (stream.Length > (stream.Length - stream.Position))
            {
                // A count byte precedes 3-byte entries: a byte id and a little-endian Int16 value.
                // A count of 3 reads 10 bytes, and 0 adds nothing.
                byte size = inReader.ReadByte();

                for(int i = 0; i < size; i++) {
                    byte propId = inReader.ReadByte();
                    short propVal = inReader.ReadInt16();
                    var prop = new KeyValuePair<byte, Int16>(propId, propVal);
                    Cache.DeviceProperties.Add(prop);
                }
            }

            return new IOResponseState(_lastChunk);
        }
    }
}
