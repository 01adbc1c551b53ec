/*
 * Byte-array utilities that XOR arrays in place, render them as hex for debugging and cut them
 * into pieces at a separator.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UTIL.Helper
{
    public static class ByteArrayHelper
    {
        public static void XOR(this byte[] target, byte value)
        {
            for (int i = 0; i < target.Length; i++)
            {
                // Changes the caller's array; applying the same XOR again restores it.
                target[i] = (byte)(target[i] ^ value);
            }
        }

        public static void XOR(this byte[] target, byte[] value)
        {

            if (target.Length != value.Length)
            {
                // A mask of a different length throws before any byte is changed.
                throw new NotImplementedException("Target Array and XOR Mask must have the same size!");
            }

            for (int i = 0; i < target.Length; i++)
            {
                target[i] = (byte)(target[i] ^ value[i]);
            }
        }

        public static string ToDebugString(this byte[] target)
        {
            string result = "(0x) ";
            foreach (byte b in target)
            {
                // Uppercase pairs, each followed by a space, e.g. {0x0A, 0xFF} gives "(0x) 0A FF
                // ".
                result += b.ToString("X2") + " ";
            }
            return result;
        }

        public static IList<byte[]> Split(this byte[] source, byte[] splitBytes)
        {
            var list = new List<byte[]>();

            // empty source cannot be splitted
            if (source.Length == 0 || splitBytes.Length == 0)
            {
                // An empty source or separator comes back as the only element.
                return new List<byte[]> { source };
            }

            var currentList = new List<byte>();

            for (int i = 0; i < source.Length; i++)
            {
                // Only the first separator byte is compared; on a match the piece is closed and
                // the remaining separator length is skipped unchecked, e.g. {1,9,9,2} split by
                // {9,9} gives {1} and {2}.
                if (source[i] != splitBytes[0])
                {
                    currentList.Add(source[i]);
                    continue;
                }

                // first is equal, treat it as a full match
                list.Add(currentList.ToArray());
                currentList.Clear();

                // faster than copy them one by one
                if (source.Length > (i + splitBytes.Length - 1))
                {
                    i += splitBytes.Length - 1;
                }
            }

            // A separator at the end adds no empty last piece, but one at the start adds an empty
            // first piece.
            if (currentList.Count > 0)
            {
                list.Add(currentList.ToArray());
            }

            currentList.Clear();

            currentList = null;

            return list;
        }
    }
}
