/*
 * Pulls a run of bits out of a byte and shifts it down to form a small number.
 */
using System;

namespace UTIL.Extensions
{
public static class ByteExtensions
    {
        public static int GetNumberFromShiftOperation(this Byte input, Byte startPositionForInput, Byte bitNumbersLength, Byte shiftLength)
        {
            Int32 number = 0;

            for (int i = 0; i < bitNumbersLength; i++)
            {
                // The start is 1-based; e.g. input 0b10110100, start 3, length 3, shift 2 keeps
                // bit values 4 and 16, shifts them to 1 and 4, and returns 5.
                int currentPosition = i + startPositionForInput - 1;
                int temp = input & 1 << currentPosition;
                number = number | temp >> shiftLength;
            }
            return number;
        }
    }
}
