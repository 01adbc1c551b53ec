/*
 * Turns bytes and shorts into uppercase hex text.
 */
using System;
using System.Linq;

namespace UTIL.Helper
{
    /// <summary>
    ///     Used to change Integer/Byte values to their Hexadecimal string equivalent
    /// </summary>
    public static class HexConverter
    {
        public static string ToHex(byte data)
        {
            return data.ToString("X2");
        }
        public static string ToHex(byte[] data)
        {
            // Dash-separated pairs, e.g. {0x0A, 0xFF} gives "0A-FF".
            return BitConverter.ToString(data);
        }

        public static string ToHex(short data)
        {
            // Negative values print as two's complement, e.g. -1 gives FFFF.
            return data.ToString("X4");
        }
        public static string ToHex(short[] data)
        {
            return HexConverter.ToHex((System.Collections.Generic.IEnumerable<short>)data);
        }

        public static string ToHex(System.Collections.Generic.IEnumerable<short> data)
        {
            // Each short is split in machine byte order, so on little-endian 0x1234 shows "34-12";
            // entries are joined with '|'.
            return String.Join("|", from nr in data select HexConverter.ToHex(BitConverter.GetBytes(nr)));
        }
    }
}
