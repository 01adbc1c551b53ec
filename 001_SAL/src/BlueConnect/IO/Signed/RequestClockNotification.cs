/*
 * Handles the clock-request signed notification; its ReadStream reads nothing from the stream and
 * always returns a state built with true.
 */
using System.IO;
using PAL.RemoteDevices;
using SAL.BlueConnect.Cache;

namespace SAL.BlueConnect.IO.Signed
{
    internal class RequestClockNotification : SignedNotificationBase
    {
        public RequestClockNotification(SignedNotificationType type, IOCache cache) : base(type, cache) { }

        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            return new IOResponseState(true);
        }
    }
}
