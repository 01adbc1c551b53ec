/*
 * Reads a chunk of service data and appends each entry to the cache's ServiceData as a pair keyed
 * by id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PAL.RemoteDevices;
using PAL.Streaming;
using SAL.BlueConnect.Cache;
using UTIL.Logging;
using UTIL.StateReportHandling;

namespace SAL.BlueConnect.IO.Signed.reader.Notifications
{
    class ServiceNotification : SignedNotificationBase
    {
        private bool _lastChunk;
        internal ServiceNotification(SignedNotificationType type, IOCache cache, bool lastChunk) : base(type, cache)
        {
            _lastChunk = lastChunk;
        }

        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            BinaryReader inReader = new BinaryReader(stream);
            // Parsed only when stream.Position > 0.
            if (stream.Length > (stream.Length - stream.Position))
            {
                byte size = inReader.ReadByte();
                // An empty chunk returns early with the same result as the end of the method.
                if(size == 0)
                {
                    return new IOResponseState(_lastChunk);
                } 
                else 
                {
                    for(int i = 0; i < size; i++)
                    {
                        // On the wire the UInt32 value comes before its id byte, 5 bytes per
                        // entry, but the stored pair is (id, value). A count of 2 reads 11 bytes.
                        UInt32 data = inReader.ReadUInt32();
                        byte id = inReader.ReadByte();
                        KeyValuePair<byte, UInt32> keyVal = new KeyValuePair<byte, uint>(id, data);
                        Cache.ServiceData.Add(keyVal);
                    }
                    
                }

            }
                
            return new IOResponseState(_lastChunk);
        }
    }
}
