/*
 * Reads a fixed 14-byte software version string into the cache as ASCII text, but only when the
 * stream position is already past zero.
 */
using PAL.RemoteDevices;
using SAL.BlueConnect.Cache;
using System.IO;
using UTIL.Logging;

namespace SAL.BlueConnect.IO.BlueControl.reader.Notifications
{
    class SoftwareVersionNotification : BlueControlNotificationBase
    {
        private const byte SOFTWARE_VERSION_LENGTH = 14;

        public SoftwareVersionNotification(BlueControlNotificationType type, IOCache cache) : base(type, cache)
        {
        }

        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);

            if (stream.Length > (stream.Length - stream.Position))
            {
                // ReadBytes returns fewer bytes if the stream ends early, which gives a shorter
                // string, and ASCII decoding turns bytes above 127 into '?'.
                byte[] softwareBytes = reader.ReadBytes(SOFTWARE_VERSION_LENGTH);

                Cache.SoftwareVersionForDevice = System.Text.Encoding.ASCII.GetString(softwareBytes);                
            }
            return new IOResponseState(true);
        }
    }
}
