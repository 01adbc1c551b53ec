/*
 * Byte sizes of the signed protocol fields: a notification header is 8 + 2 + 2 = 12 bytes, a
 * command header 2 + 2 + 2 = 6, and a signature 32.
 */
namespace SAL.BlueConnect.IO.Signed
{
	internal static class SignedIOConstants
	{
		public const uint SIZE_ROOT_ID = 2;

		public const uint SIZE_CHALLENGE = 8;

		public const uint SIZE_TYPE = 2;

		public const uint SIZE_LENGTH = 2;

        public const uint SIZE_NOTIFICATION_HEADER = SIZE_CHALLENGE + SIZE_TYPE + SIZE_LENGTH; 
		public const uint SIZE_COMMAND_HEADER = SIZE_ROOT_ID + SIZE_TYPE + SIZE_LENGTH;

		public static uint SIZE_DEVICE_TIMESTAMP = 8;

        /// <summary>
        /// An eight-byte timestamp plus a two-byte time zone offset, 10 bytes in all.
        /// </summary>
        public static uint SIZE_DEVICE_TIMEZONE_TIMESTAMP = SIZE_DEVICE_TIMESTAMP + 2;

		public static uint SIZE_USER_NAME = 16;

		public static uint SIZE_SIGNATURE = 32;

		public static uint SIZE_ROOT_KEY = 32;
		
		public static uint SIZE_REGISTER_KEY = 32;

		public static uint SIZE_DEVICE_KEY = 32;
	}
}
