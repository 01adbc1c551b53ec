/*
 * Acknowledges a service maintenance start: the stream stays unread, the cache unchanged, and a
 * response state with true is returned.
 */
using PAL.RemoteDevices;
using SAL.BlueConnect.Cache;
using System.IO;

namespace SAL.BlueConnect.IO.BlueControl.reader.Notifications
{
    class ServiceMaintenanceStarted : BlueControlNotificationBase
    {
        public ServiceMaintenanceStarted(BlueControlNotificationType type, IOCache cache) : base(type, cache)
        {
        }

        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            return new IOResponseState(true);
        }
    }
}
