/*
 * Builds the switching payload, with fields chosen by key type. A time clock key sends the current
 * UTC seconds since 1970. A user key sends the user id and validity start and end. A one-time key
 * adds its id after those fields. GetLength makes the same choices, and Key must be assigned
 * before serializing because both methods read its type.
 */
using System;
using System.IO;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Keys;
using SAL.BlueConnect.Helper;
using UTIL.Logging;

namespace SAL.BlueConnect.IO.Signed
{
	class SwitchRelaisCmd : SignedCommandBase
	{
        private AuthenticationKey _key;

		/// <summary>
		/// Field widths in bytes; RegisterRootCmd uses them too for its root access payload.
		/// </summary>
		public static readonly ushort USERID_LENGTH = 1;
		public static readonly ushort VALID_FROM_LENGTH = 8;
		public static readonly ushort VALID_UNTIL_LENGTH = 8;
		public static readonly ushort OTKID_LENGTH = 2;
        public static readonly ushort CLOCK_TIME_LENGTH = 8;

        public DeviceAction Action { get; }

        public AuthenticationKey Key {
            get => _key;
            set {
                _key = value;
                if(_key != null) {
                    if (_key.Type == KeyType.ONE_TIME_KEY || _key.Type == KeyType.USER_KEY) {
                        // User and one-time keys set bit 0x100 in the command code; assignment
                        // only ORs, so the bit stays if the key is later changed to another type.
                        Command |= 0x100;
                    }
                }
            }
        }

        public SwitchRelaisCmd( ushort command, DeviceAction action ) : base( command ) {
            Action = action;
        }

        public override void fillStream( BinaryWriter streamWriter ) {
            
			if (_key.Type == KeyType.TIME_CLOCK_KEY) {
                var now = System.DateTime.UtcNow;
				var diff = now.Subtract(new System.DateTime (1970, 1, 1));
                var time = System.Convert.ToUInt64((uint)diff.TotalSeconds);
            
				streamWriter.Write (time);
			}
			if (_key.Type == KeyType.USER_KEY) {
                streamWriter.Write( ( (UserKey)_key ).UserID );
				// A start of DateTime.MinValue is sent as eight zero bytes instead of a converted
				// timestamp.
				if (((UserKey)_key).ValidFrom == System.DateTime.MinValue) {
                    var zeroes = new byte[VALID_FROM_LENGTH];
					streamWriter.Write(zeroes);
				} else {
					streamWriter.Write(_key.GetUtcTimeStamp(((UserKey)_key).ValidFrom));
				}
				// An end of DateTime.MaxValue is sent as eight 0xFF bytes instead of a converted
				// timestamp.
				if (((UserKey)_key).ValidUntil == System.DateTime.MaxValue) {
                    byte[] maxValue = { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
                    streamWriter.Write(maxValue);
				} else {
					streamWriter.Write(_key.GetUtcTimeStamp(((UserKey)_key).ValidUntil));
				}
			}
			if (_key.Type == KeyType.ONE_TIME_KEY) {
                streamWriter.Write( ( (OneTimeKey)_key ).UserID );

				if (((OneTimeKey)_key).ValidFrom == System.DateTime.MinValue) {
                    var zeroes = new byte[VALID_FROM_LENGTH];
					streamWriter.Write(zeroes);
				} else {
					streamWriter.Write(_key.GetUtcTimeStamp(((OneTimeKey)_key).ValidFrom));
				}
                if (((OneTimeKey)_key).ValidUntil == System.DateTime.MinValue) {
                    byte[] maxValue = { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
					streamWriter.Write(maxValue);
				} else {
					streamWriter.Write(_key.GetUtcTimeStamp(((OneTimeKey)_key).ValidUntil));
				}
                streamWriter.Write( ( (OneTimeKey)_key ).OtkID );

                Log.Debug( $"SwitchCommand Key: {_key}" );
			}
		}

		public override ushort GetLength()
		{
			ushort length = 0;
			if (_key.Type == KeyType.TIME_CLOCK_KEY) {
				length += CLOCK_TIME_LENGTH;
			}
			if(_key.Type == KeyType.USER_KEY || _key.Type == KeyType.ONE_TIME_KEY) {
				// Example: a user key gives 1 + 8 + 8 = 17 bytes and a one-time key 17 + 2 = 19. A
				// time clock key gives 8, and any other key type gives 0, with no payload written.
				length += (ushort)(USERID_LENGTH + VALID_FROM_LENGTH + VALID_UNTIL_LENGTH);
			}
			if(_key.Type == KeyType.ONE_TIME_KEY) {
				length += OTKID_LENGTH;
			}
			return length;
		}
	}
}
