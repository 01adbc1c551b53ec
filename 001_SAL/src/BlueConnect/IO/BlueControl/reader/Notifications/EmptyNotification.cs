/*
 * Handles a notification type with nothing to parse: the stream is left unread, the cache
 * untouched, and a response state with true is returned.
 */
using PAL.RemoteDevices;
using SAL.BlueConnect.Cache;
using System.IO;

namespace SAL.BlueConnect.IO.BlueControl.reader.Notifications
{
    class EmptyNotification : BlueControlNotificationBase
    {
        public EmptyNotification(BlueControlNotificationType type, IOCache cache) : base(type, cache)
        {
        }

        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            return new IOResponseState(true);
        }
    }
}
