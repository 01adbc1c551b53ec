/*
 * Reads one root name per chunk and appends it to the cache's NamesList.
 */
using System.IO;
using PAL.RemoteDevices;
using SAL.BlueConnect.Cache;
using UTIL.StateReportHandling;

namespace SAL.BlueConnect.IO.Signed.reader.Notifications
{
    class NamesList : SignedNotificationBase
    {
        private bool _lastChunk;

        public NamesList(IOCache cache, bool lastChunk, SignedNotificationType type) : base(type, cache)
        {
            _lastChunk = lastChunk;
        }
        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            BinaryReader inReader = new BinaryReader(stream);
            if (stream.Length > (stream.Length - stream.Position))
            {

                
                // BinaryReader.ReadString expects a 7-bit-encoded length prefix followed by the
                // characters. They are read as UTF-8 because this reader is built without an
                // encoding.
                string rootName = inReader.ReadString();
                Cache.NamesList.Add(rootName);

            }

            return new IOResponseState(_lastChunk);
        }
    }
}
