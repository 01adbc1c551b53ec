namespace SAL.BlueConnect.IO.BlueControl
{
    /// <summary>
    /// Encapsulates data which are necessary for building an I/O command
    /// </summary>
    internal static class BlueControlConstants
    {
        /// <summary>
        /// Encapsulates the crc checksum size as exactly two bytes
        /// </summary>
        public const ushort SIZE_CRC_CHECK_SUM = 2;

        /// <summary>
        /// The action field takes two bytes, the same width as the ushort notification type codes.
        /// </summary>
        public const ushort SIZE_ACTION = 2;

        public const ushort SIZE_LENGTH = 2;

        public const ushort SIZE_SEQUENCE_NUMBER = 1;

        public const ushort SIZE_RESERVE = 1;

        /// <summary>
        /// 2 + 2 + 1 + 1 + 2 = 8 bytes. The command header below uses the same sum, but as a uint
        /// rather than a ushort.
        /// </summary>
        public const ushort SIZE_NOTIFICATION_HEADER = SIZE_ACTION + SIZE_LENGTH + SIZE_SEQUENCE_NUMBER + SIZE_RESERVE + SIZE_CRC_CHECK_SUM;

        public const uint SIZE_COMMAND_HEADER = SIZE_ACTION + SIZE_LENGTH + SIZE_SEQUENCE_NUMBER + SIZE_RESERVE + SIZE_CRC_CHECK_SUM;
    }
}
