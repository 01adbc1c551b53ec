/*
 * Extracts a 2-byte state from a status-info payload into the State property and logs it at
 * verbose level. The cache is not updated.
 */
namespace SAL.BlueConnect.IO.Signed.reader.Notifications
{
    using System.IO;

    using Cache;
    using PAL.RemoteDevices;
    using UTIL.Logging;

    /// <summary>
    /// Notification-Handler used for Status-Info Notification
    /// this Handler extracts the ushort holding Current-Device-Root-Key-State.
    /// </summary>
    internal class StatusInfoNotification : SignedNotificationBase
    {
        private static uint LENGTH_PAYLOAD = 15;

        public ushort State { get; private set; }

        public StatusInfoNotification(SignedNotificationType type, IOCache cache)
            : base(type, cache)
        { }
        
        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            // More than 15 unread bytes are required, so 16 passes while 15 fails. Only the first
            // two bytes are then read, and the rest stay in the stream.
            if (stream.Length - stream.Position <= LENGTH_PAYLOAD)
            {
                return new IOResponseState(false);
            }

            BinaryReader reader = new BinaryReader(stream);
            State = reader.ReadUInt16();

            Log.Verbose(string.Format("Notification State: {0}", State.ToString()));

            return new IOResponseState(true);
        }
    }
}
