/*
 * Serializes the current UTC time as whole seconds since 1970 in an eight-byte field. When the
 * action is SET_CLOCK_TIMEZONE it appends a two-byte time zone offset in minutes, and GetLength
 * reports eight or ten bytes to match.
 */
using System.IO;
using SAL.BlueConnect.API.Devices;
using static SAL.BlueConnect.IO.Signed.SignedIOConstants;

namespace SAL.BlueConnect.IO.Signed {

    class DeviceTimeCmd : SignedCommandBase {

        public static readonly ushort CMD_SIZE = (ushort) SIZE_DEVICE_TIMESTAMP;
        public DeviceAction Action;

        public DeviceTimeCmd( ushort command, DeviceAction action ) : base( command ) {
            Action = action;
        }

        public override void fillStream( BinaryWriter streamWriter ) {
            ulong time;

            var now = System.DateTime.UtcNow;
            var diff = now.Subtract( new System.DateTime( 1970, 1, 1 ) );
            // The uint cast drops fractional seconds, e.g. 1000.7 seconds becomes 1000.
            time = System.Convert.ToUInt64( (uint) diff.TotalSeconds );

            streamWriter.Write(time);

            if(Action == DeviceAction.SET_CLOCK_TIMEZONE) {
                // UTC offset for time zone
                var offset = System.TimeZoneInfo.Local.BaseUtcOffset;
                // BaseUtcOffset ignores daylight saving, so a zone at UTC+1 sends 60 all year.
                var timeDiff = (short)offset.TotalMinutes;
                streamWriter.Write(timeDiff);
            }
        }

        public override ushort GetLength() {
            if(Action == DeviceAction.SET_CLOCK) return CMD_SIZE;
            if (Action == DeviceAction.SET_CLOCK_TIMEZONE) {
                return (ushort) (SIZE_DEVICE_TIMEZONE_TIMESTAMP);
            }
            return 0;
        }
    }
}
