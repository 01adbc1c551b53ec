/*
 * Handles a notification that may carry a menu group pair: if some bytes were already read, it
 * takes one byte and one Int16 into the cache, then returns a response state with true.
 */
using PAL.RemoteDevices;
using SAL.BlueConnect.Cache;
using System.IO;

namespace SAL.BlueConnect.IO.BlueControl.reader.Notifications
{
    class ContinueNotification : BlueControlNotificationBase
    {
        internal ContinueNotification(BlueControlNotificationType type, IOCache cache) : base(type, cache)
        {
        }

        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            // This holds only when Position is above zero; bytes 02 10 00 give number 2 and value
            // 16, as BinaryReader is little-endian.
            if (stream.Length > (stream.Length - stream.Position))
            {
                byte menugroupVerfahrensnummer = reader.ReadByte();
                short menugroupWert = reader.ReadInt16();

                Cache.MenuGroupNumber = menugroupVerfahrensnummer;
                Cache.MenuGroupValue = menugroupWert;
            }

            return new IOResponseState(true); 
        }
    }
}
