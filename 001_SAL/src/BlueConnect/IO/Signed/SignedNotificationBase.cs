/*
 * Base for handlers that read a signed notification of one type from a device stream and return an
 * IOResponseState. The type and the IOCache are fixed at construction and can only be read
 * afterwards. Empty is a shared do-nothing handler typed UNKNOWN_ACTION with a null cache; it
 * reads nothing and reports the response as complete.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PAL.RemoteDevices;
using SAL.BlueConnect.Cache;

namespace SAL.BlueConnect.IO.Signed
{
    using NotificationArgs = Dictionary<String, Object>;
    
    abstract class SignedNotificationBase
    {
        public static readonly SignedNotificationBase Empty  = new DummyNotification();
        public SignedNotificationType Type { get; private set; }

        protected IOCache Cache { get; private set; }
        
        protected SignedNotificationBase(SignedNotificationType type, IOCache cache)
        {
            Type = type;
            Cache = cache;
        }

        internal abstract IOResponseState ReadStream(RemoteDevice device, Stream stream);

        private class DummyNotification : SignedNotificationBase
        {
            public DummyNotification() : base(SignedNotificationType.UNKNOWN_ACTION, null)
            {
            }

            internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
            {
                return new IOResponseState(true);
            }
        }
    }
}
