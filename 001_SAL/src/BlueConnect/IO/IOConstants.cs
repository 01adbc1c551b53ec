namespace SAL.BlueConnect.IO
{
    /// <summary>
    /// Encapsulates data which are necessary for building an I/O command
    /// </summary>
    internal static class IOConstants
    {
        /// <summary>
        /// The I/O id takes one byte.
        /// </summary>
        public const uint SIZE_IO_ID = 1;

        public const uint SIZE_LENGTH = 2;

        /// <summary>
        /// Header size is 1 + 2 = 3 bytes: the id followed by the length field.
        /// </summary>
        public const uint SIZE_HEADER = SIZE_IO_ID + SIZE_LENGTH;
    }
}
