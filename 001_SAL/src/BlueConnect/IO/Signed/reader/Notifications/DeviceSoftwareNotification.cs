namespace SAL.BlueConnect.IO.Signed.reader.Notifications
{
    using System.IO;

    using Cache;
    using PAL.RemoteDevices;

    /// <summary>
    /// Notification-Handler for Device Info
    /// This Notification is used to send the Device Software-Version to Cache handling.
    /// </summary>
    internal class DeviceSoftwareNotification : SignedNotificationBase
    {
        private static byte CMD_SIZE = 14;
        
        public DeviceSoftwareNotification(SignedNotificationType type, IOCache cache)
            : base(type, cache)
        { }

        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            // At least 14 bytes must remain. Otherwise the notification fails and the cached
            // version is left unchanged.
            if (stream.Length - stream.Position < CMD_SIZE)
                return new IOResponseState(false);

            byte[] readingBytes = reader.ReadBytes(CMD_SIZE);
            string result = "";
            // Each byte becomes the char with the same code, so bytes above 127 are kept rather
            // than replaced.
            foreach (byte b in readingBytes)
            {
                result += System.Convert.ToChar(b).ToString();
            }
            Cache.SoftwareVersionForDevice = result;

            return new IOResponseState(true);
        }
    }
}
