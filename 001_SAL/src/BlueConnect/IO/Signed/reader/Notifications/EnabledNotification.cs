/*
 * Marks notifications as enabled in the shared IOCache as soon as this one arrives. The stream's
 * content is neither checked nor read, and the handler always reports success.
 */
namespace SAL.BlueConnect.IO.Signed.reader.Notifications
{
    using System.IO;

    using Cache;
    using PAL.RemoteDevices;

    /// <summary>
    /// Notification-Handler used for: LOCAL_NOTIFICATION_EN
    /// </summary>
    internal class EnabledNotification : SignedNotificationBase
    {
        public EnabledNotification(SignedNotificationType type, IOCache cache)
            : base(type, cache)
        { }

        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            Cache.NotificationsEnabled = true;

            return new IOResponseState(true);
        }
    }
}
