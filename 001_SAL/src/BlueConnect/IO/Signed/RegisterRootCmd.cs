/*
 * Builds the payload for registering a root. With a REGISTER_KEY it writes a zero byte and a
 * 16-byte UTF-8 user name. With a ROOT_ACCESS_KEY it writes the user id, validity start and end,
 * and one-time key id. Key must be set before Serialize, because both GetLength and fillStream
 * read its type; Username must be set for a register key.
 */
using System;
using System.IO;
using System.Text;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Keys;
using SAL.BlueConnect.Helper;
using UTIL.Logging;
using static SAL.BlueConnect.IO.Signed.SignedIOConstants;

namespace SAL.BlueConnect.IO.Signed
{
	class RegisterRootCmd : SignedCommandBase
	{
        public string Username;

        private AuthenticationKey _key;
		public static readonly ushort CMD_SIZE = (ushort) ( 1 + SIZE_USER_NAME );

        public DeviceAction Action { get; }

        public AuthenticationKey Key {
            get => _key;
            set {
                 _key = value;
                if(_key != null && _key.Type == KeyType.ROOT_ACCESS_KEY) {
                    // Assigning a root access key raises bit 0x100 in the command code; a later
                    // assignment only ORs, so it never clears the bit.
                    Command |= 0x100;
                }
            }
        }

        public RegisterRootCmd( ushort command, DeviceAction action ) : base( command ) {
            Action = action;
		}

        public override ushort GetLength() {
            if (_key.Type == KeyType.REGISTER_KEY) return CMD_SIZE;
            if (_key.Type == KeyType.ROOT_ACCESS_KEY) {
                // The root access payload is 1 + 8 + 8 + 2 = 19 bytes, using the field widths
                // defined in SwitchRelaisCmd.
                return (ushort)(SwitchRelaisCmd.USERID_LENGTH + SwitchRelaisCmd.VALID_FROM_LENGTH + SwitchRelaisCmd.VALID_UNTIL_LENGTH + SwitchRelaisCmd.OTKID_LENGTH);
            }
            return CMD_SIZE;
        }

        public override void fillStream( BinaryWriter streamWriter ) {
			if (_key.Type == KeyType.REGISTER_KEY) {
				streamWriter.Write ((byte)0);
                var rawNameBytes = Encoding.UTF8.GetBytes(Username);
                // The name is fitted to exactly 16 bytes, e.g. "alice" (5 bytes) gets 11 zero
                // bytes appended, and a longer name is cut at byte 16.
                if (rawNameBytes.Length != SIZE_USER_NAME) {
                    Log.Warn("Size of serialized Username is != "+SIZE_USER_NAME+"! (Will be truncated if larger or filled with 0x00 if smaler)");
                    var correctedNameBytes = new byte[SIZE_USER_NAME];
                    Array.Copy(rawNameBytes, correctedNameBytes, Math.Min(rawNameBytes.Length, correctedNameBytes.Length));
                    rawNameBytes = correctedNameBytes;
				}
                streamWriter.Write(rawNameBytes);
			}
			if (Key.Type == KeyType.ROOT_ACCESS_KEY) {
				streamWriter.Write ( ((RootAccessKey)_key).UserID);
                streamWriter.Write(_key.GetUtcTimeStamp(((RootAccessKey)_key).ValidFrom));
				streamWriter.Write(_key.GetUtcTimeStamp(((RootAccessKey)_key).ValidUntil));
				streamWriter.Write(((RootAccessKey)_key).OtkID);
			}
		}
	}
}
