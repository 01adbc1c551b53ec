/*
 * Parses an event notification by its leading request-type byte, which picks the cache field to
 * fill; code 0 and unknown codes change nothing, and a response state with true is returned in
 * every case.
 */
using PAL.RemoteDevices;
using SAL.BlueConnect.Cache;
using System;
using System.IO;

namespace SAL.BlueConnect.IO.BlueControl.reader.Notifications
{
    class EventNotification : BlueControlNotificationBase
    {
        public EventNotification(BlueControlNotificationType type, IOCache cache) : base(type, cache)
        {
        }

        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            // This is the same as Position > 0, so nothing is read when the stream is still at its
            // start.
            if (stream.Length > (stream.Length - stream.Position))
            {
               
                BinaryReader reader = new BinaryReader(stream);

                byte requestType = reader.ReadByte();

                switch (requestType)
                {

                    case 0: //do nothing
                        break;

                    case 1:

                        Tuple<byte, byte> errorEvent = new Tuple<byte, byte>
                            (
                                reader.ReadByte(),
                                reader.ReadByte()
                            );

                        // Stores the two bytes in read order as a value tuple.
                        Cache.ErrorEvent = errorEvent.ToValueTuple();

                        break;

                    case 2:

                        Cache.DriveType = reader.ReadByte();
                        break;


                    case 3:

                        // The Int16 comes first in the stream but goes second in the tuple; bytes
                        // 34 12 05 yield (5, 0x1234), as BinaryReader is little-endian.
                        short systemInfo = reader.ReadInt16();
                       Tuple <byte, short> typeTuple = new Tuple<byte, short>(reader.ReadByte(), systemInfo);

                        Cache.SystemInfo = typeTuple;
                        break;

                    default:
                        break;

                }
            }
            return new IOResponseState(true);
        }
    }
}
