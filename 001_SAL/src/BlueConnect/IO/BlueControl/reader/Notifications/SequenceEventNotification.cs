/*
 * Maps the notification type to a sequence event state in the cache without reading the stream;
 * the SEQUENCE_EVENT_ types pass false as the second argument, and the EVENT_NOTIFY_SEQUENCE_
 * types pass true.
 */
using PAL.RemoteDevices;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.Cache;
using System.IO;
using UTIL.Logging;

namespace SAL.BlueConnect.IO.BlueControl.reader.Notifications
{
    class SequenceEventNotification : BlueControlNotificationBase
    {
        public SequenceEventNotification(BlueControlNotificationType type, IOCache cache) : base(type, cache)
        {
        }

        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            // Types outside these five cases leave the cache unchanged but still return a response
            // state with true.
            switch (Type)
            {
                case BlueControlNotificationType.SEQUENCE_EVENT_ERROR:
                    Cache.SetSequenceEventState(SequenceEventState.ERROR, false);
                    break;
                case BlueControlNotificationType.SEQUENCE_EVENT_RUNNING:
                    Cache.SetSequenceEventState(SequenceEventState.RUNNING, false);
                    break;
                case BlueControlNotificationType.SEQUENCE_EVENT_OK:
                    Cache.SetSequenceEventState(SequenceEventState.OK, false);
                    break;
                // The notify OK and NOK types reuse the OK and ERROR states and differ from the
                // plain sequence types only by the true flag.
                case BlueControlNotificationType.EVENT_NOTIFY_SEQUENCE_OK:
                    Cache.SetSequenceEventState(SequenceEventState.OK, true);
                    break;
                case BlueControlNotificationType.EVENT_NOTIFY_SEQUENCE_NOK:
                    Cache.SetSequenceEventState(SequenceEventState.ERROR, true);
                    break;
            }
            return new IOResponseState(true);
        }
    }
}
