/*
 * Reads one chunk of a block list and appends each entry to the cache's BlockedUsernames.
 */
using System;
using System.IO;
using PAL.RemoteDevices;
using PAL.Streaming;
using SAL.BlueConnect.Cache;
using UTIL.StateReportHandling;

namespace SAL.BlueConnect.IO.Signed.reader.Notifications
{
    class BlockListNotification : SignedNotificationBase
    {
        private readonly bool _lastChunk;

        public BlockListNotification(SignedNotificationType type, IOCache cache, bool lastChunk) : base(type, cache)
        {
            _lastChunk = lastChunk;
        }
        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            BinaryReader inReader = new BinaryReader(stream);
            // This test reduces to stream.Position > 0, so the chunk is parsed only when the
            // caller has already read past the stream's start.
            if (stream.Length > (stream.Length - stream.Position))
            {
                // A count byte precedes 5-byte records: UInt16 user id, byte block type and UInt16
                // root id, read little-endian. A count of 2 consumes 11 bytes.
                byte numberIds = inReader.ReadByte();
                for(int i = 0; i < numberIds; i++)
                {
                    var userId = inReader.ReadUInt16();
                    var blockType = inReader.ReadByte();
                    var rootId = inReader.ReadUInt16();
                    Cache.BlockedUsernames.Add(new Tuple<ushort,byte,ushort>(userId, blockType, rootId));
                }
                
            }
                
            return new IOResponseState(_lastChunk);
        }
    }
}
