/*
 * Sets the notifications-enabled flag in the cache before any parsing, so it is set even when no
 * payload is read; if the stream position is past zero, an 11-byte block fills the engine, mode
 * and version fields.
 */
using PAL.RemoteDevices;
using SAL.BlueConnect.Cache;
using System.IO;

namespace SAL.BlueConnect.IO.BlueControl.reader.Notifications
{
    class EnabledNotification : BlueControlNotificationBase
    {
        public EnabledNotification(BlueControlNotificationType type, IOCache cache) : base(type, cache)
        {
        }

        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            Cache.NotificationsEnabled = true;
            BinaryReader reader = new BinaryReader(stream);

            if (stream.Length > (stream.Length - stream.Position))
            {
                byte engineClass = reader.ReadByte();
                byte engineType = reader.ReadByte();

                Cache.EngineClass = engineClass;
                Cache.EngineType = engineType;

                Cache.Mode = reader.ReadByte();
                // ReadBytes returns fewer than 4 bytes, rather than throwing, if the stream ends
                // early.
                Cache.SwVersionDisplay = reader.ReadBytes(4);
                Cache.SwVersionControlUnit = reader.ReadBytes(4);
            }

            return new IOResponseState(true);
        }
    }
}
