/*
 * Reads a fixed 19-byte ASCII field into Cache.DOPNumber and returns a state built from true
 * regardless of what was read.
 */
using System.IO;
using System.Text;
using PAL.RemoteDevices;
using SAL.BlueConnect.Cache;

namespace SAL.BlueConnect.IO.BlueControl.reader.Notifications
{
    class ReadDOPNumber : BlueControlNotificationBase
    {
        private int _dopLength = 19;

        public ReadDOPNumber(BlueControlNotificationType type, IOCache cache) : base(type, cache)
        {
        }

        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            var br = new BinaryReader(stream);

            if (stream.Length > stream.Length - stream.Position)
            {
                // ReadBytes returns fewer bytes if the stream ends early, which gives a shorter
                // string instead of an exception.
                var dopASCII = br.ReadBytes(_dopLength);
                Cache.DOPNumber = Encoding.ASCII.GetString(dopASCII);
            }

            return new IOResponseState(true);
        }
    }
}
