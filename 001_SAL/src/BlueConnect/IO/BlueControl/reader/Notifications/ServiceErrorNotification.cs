/*
 * Appends one chunk of count-prefixed five-field records to Cache.ServiceErrorData as tuples in
 * wire order and returns a state from the last-chunk flag.
 */
using System;
using System.IO;
using PAL.RemoteDevices;
using SAL.BlueConnect.Cache;

namespace SAL.BlueConnect.IO.BlueControl.reader.Notifications
{
    class ServiceErrorNotification : BlueControlNotificationBase
    {
        private bool _lastChunk;

        internal ServiceErrorNotification(BlueControlNotificationType type, IOCache cache, bool lastChunk) : base(type, cache)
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

                // Each record is 8 bytes: three single bytes, a little-endian UInt32, then one
                // more byte. A count of 4 therefore consumes 32 bytes after the count.
                for (int i = 0; i < length; i++)
                {
                    var errorIndex = br.ReadByte();
                    var severity = br.ReadByte();
                    var detectionTime = br.ReadByte();
                    var TimeStampPower = br.ReadUInt32();
                    var device_type = br.ReadByte();
                    var values = new Tuple<byte, byte, byte, uint, byte>(errorIndex, severity, detectionTime, TimeStampPower, device_type);


                    // Records accumulate across chunks; nothing here clears the cache list between
                    // packages.
                    Cache.ServiceErrorData.Add(values);
                }
            }

            return new IOResponseState(_lastChunk);
        }
    }
}
