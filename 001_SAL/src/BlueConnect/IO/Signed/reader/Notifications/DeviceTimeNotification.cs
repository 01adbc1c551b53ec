/*
 * Reads the device clock into the cache: an 8-byte UInt64 time, then an Int16 UTC offset when the
 * instance was built with includesTimezone.
 */
using System.IO;
using PAL.RemoteDevices;
using SAL.BlueConnect.Cache;
using UTIL.StateReportHandling;

namespace SAL.BlueConnect.IO.Signed.reader.Notifications
{
    class DeviceTimeNotification : SignedNotificationBase
    {
        private bool _includesTimeZone;
        public DeviceTimeNotification(SignedNotificationType type, IOCache cache, bool includesTimezone) : base(type, cache) {
            _includesTimeZone = includesTimezone;
        }

        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            var currentTimeBin = new BinaryReader(stream);

            var currentTime = currentTimeBin.ReadUInt64();
            Cache.DeviceTime = currentTime;
            if (_includesTimeZone)
            {
                var currentTimeUtcOffsetUint = currentTimeBin.ReadInt16();
                Cache.DeviceTimeUtcOffset = currentTimeUtcOffsetUint;
            }
            // Passes true whatever was read.
            return new IOResponseState(true);
        }
    }
}
