/*
 * Reads an ASCII string, whose fixed length the caller gives, into Cache.StringNotification and
 * returns a state built from true.
 */
using System.IO;
using System.Text;
using PAL.RemoteDevices;
using SAL.BlueConnect.Cache;

namespace SAL.BlueConnect.IO.BlueControl.reader.Notifications
{
    class StringNotification : BlueControlNotificationBase
    {
        private readonly int _stringLength;

        public StringNotification(BlueControlNotificationType type, IOCache cache, int length) : base(type, cache)
        {
            _stringLength = length;
        }

        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            var br = new BinaryReader(stream);

            if (stream.Length > stream.Length - stream.Position)
            {
                var dopASCII = br.ReadBytes(_stringLength);
                // Every type using this class writes the same cache field, so a later package
                // overwrites an earlier value; bytes above 127 decode as '?'.
                Cache.StringNotification = Encoding.ASCII.GetString(dopASCII);
            }

            return new IOResponseState(true);
        }
    }
}
