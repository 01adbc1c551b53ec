/*
 * Packs up to eight bools from a BitArray into one byte, with index 0 as the least significant
 * bit; a longer array throws ArgumentException.
 */
using System;
using System.Collections;

namespace UTIL.Extensions
{
    public static class BitArrayExtension
    {
        public static byte ConvertToByte(this BitArray bits)
        {
            if (bits.Count > 8)
            {
                throw new ArgumentException("ConvertToByte can only work with a BitArray containing a maximum of 8 values");
            }

            byte result = 0;

            // This assumes the array never contains more than 8 elements!
            for (byte i = 0; i < bits.Count; i++)
            {
                if (bits[i])
                {
                    // E.g. bits true, false, true set bit 0 and bit 2, giving 5.
                    result |= (byte)(1 << i);
                }
            }

            return result;
        }
    }
}
