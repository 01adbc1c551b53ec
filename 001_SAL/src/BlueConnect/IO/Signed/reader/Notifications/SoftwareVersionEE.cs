/*
 * Reads a 14-byte ASCII software version from the stream into the cache's
 * SoftwareVersionForDevice, and reports success in every case.
 */
namespace SAL.BlueConnect.IO.Signed.reader.Notifications
{
    using System.IO;
    using System.Text;

    using Cache;
    using PAL.RemoteDevices;

    /// <summary>
    /// Notification-Handler for the EE Software-Version.
    /// </summary>
    internal class SoftwareVersionEE : SignedNotificationBase
    {
        private const byte SOFTWARE_VERSION_LENGTH = 14;

        public SoftwareVersionEE(SignedNotificationType type, IOCache cache)
            : base(type, cache)
        { }

        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            var reader = new BinaryReader(stream);
            // This is true only when Position is past 0, that is, when some bytes were already
            // consumed. At Position 0 nothing is read. ReadBytes may return fewer than 14 bytes if
            // the stream ends early.
            if (stream.Length > stream.Length - stream.Position)
            {
                byte[] readingBytes = reader.ReadBytes(SOFTWARE_VERSION_LENGTH);
                Cache.SoftwareVersionForDevice = Encoding.ASCII.GetString(readingBytes);
            }

            return new IOResponseState(true);
        }
    }
}
