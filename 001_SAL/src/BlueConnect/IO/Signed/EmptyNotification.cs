/*
 * Handles a signed notification that carries no payload; ReadStream takes nothing from the stream
 * and returns a state built with true.
 */
using System.IO;
using PAL.RemoteDevices;
using SAL.BlueConnect.Cache;

namespace SAL.BlueConnect.IO.Signed
{
    internal class EmptyNotification : SignedNotificationBase
    {
        public EmptyNotification(SignedNotificationType type, IOCache cache) : base(type, cache) { }

        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            return new IOResponseState(true);
        }
    }
}
