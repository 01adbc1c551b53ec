/*
 * Reads a chunk of service error records and appends each one to the cache's ServiceErrorData as a
 * five-field tuple.
 */
using System;
using System.IO;
using PAL.RemoteDevices;
using SAL.BlueConnect.Cache;
using UTIL.Logging;
using UTIL.StateReportHandling;

namespace SAL.BlueConnect.IO.Signed.reader.Notifications
{
    class ServiceErrorNotification : SignedNotificationBase
    {
        private bool _lastChunk;
        internal ServiceErrorNotification(SignedNotificationType type, IOCache cache, bool lastChunk) : base(type, cache)
        {
            _lastChunk = lastChunk;
        }

        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            BinaryReader inReader = new BinaryReader(stream);
            // Equivalent to stream.Position > 0; with nothing consumed yet the chunk is skipped.
            if (stream.Length > (stream.Length - stream.Position))
            {
                byte numberErrors = inReader.ReadByte();
                // A zero count returns the same result as the method's end, only earlier.
                if(numberErrors == 0)
                {
                    return new IOResponseState(_lastChunk);
                } 
                else 
                {
                    // Each record is 8 bytes: group id, error code, error log id, UInt32 timestamp
                    // and current state. With the count byte, two errors take 17 bytes.
                    for(int i = 0; i < numberErrors; i++)
                    {
                        byte groupId = inReader.ReadByte();
                        byte errorCode = inReader.ReadByte();
                        byte errorLogID = inReader.ReadByte();
                        UInt32 timeStamp = inReader.ReadUInt32();
                        byte currentState = inReader.ReadByte();
                        Tuple<byte, byte, byte, uint, byte> element = new Tuple<byte, byte, byte, uint, byte>(groupId, errorCode, errorLogID, timeStamp, currentState);
                        Cache.ServiceErrorData.Add(element);
                    }
                    
                }

            }
                
            return new IOResponseState(_lastChunk);
        }
    }
}
