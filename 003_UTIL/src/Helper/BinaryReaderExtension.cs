/*
 * Hex-dumps the reader's entire underlying stream as dash-separated pairs such as "0A-FF", then
 * restores the stream position; a null reader gives an empty string.
 */
using System.IO;

namespace UTIL.Helper
{
    public static class BinaryReaderExtension
    {
        public static string AsHex(this BinaryReader reader)
        {
            if (reader is null)
            {
                return "";
            }

            var positionTemp = reader.BaseStream.Position;
            // Rewinding includes bytes already read, and it needs a seekable stream.
            reader.BaseStream.Position = 0;
            var memoryStream = new MemoryStream((int)reader.BaseStream.Length);
            reader.BaseStream.CopyTo(memoryStream);
            var bytes = memoryStream.ToArray();
            reader.BaseStream.Position = positionTemp;
            return System.BitConverter.ToString(bytes);
        }
    }
}
