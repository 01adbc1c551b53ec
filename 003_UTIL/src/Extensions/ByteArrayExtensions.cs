/*
 * Formats bytes as lowercase hex pairs separated by single spaces, e.g. {0x0A, 0xFF} gives "0a
 * ff".
 */
using System.Text;

namespace UTIL.Extensions
{
    public static class ByteArrayExtensions
    {
        public static string ToHexString(this byte[] array)
        {
            StringBuilder hex = new StringBuilder(array.Length * 3);
            foreach (byte b in array)
            {
                hex.AppendFormat("{0:x2} ", b);
            }
            // Removes the trailing space; an empty array yields an empty string.
            if (hex.Length > 0)
            {
                hex.Remove(hex.Length - 1, 1);
            }

            return hex.ToString();
        }
    }
}
