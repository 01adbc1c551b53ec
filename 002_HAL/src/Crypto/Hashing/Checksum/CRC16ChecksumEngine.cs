/*
 * Computes a 16-bit CRC of a byte array and registers itself as the ICRC16Engine. Each call
 * rebuilds a 256-entry table for polynomial 0x1021, most significant bit first, then folds in each
 * byte from a start value of 0 with no final XOR.
 */
using System;
using UTIL.Crypto.Hashing;
using UTIL.DependencyService;

namespace HAL.Crypto.Hashing.Checksum
{
    public class CRC16ChecksumEngine : ICRC16Engine
    {
        public static void RegisterDependency()
        {
            DependencyService.Register<ICRC16Engine, CRC16ChecksumEngine>(true);
        }

        /// <summary>
        /// Two bytes in the machine's byte order; empty input leaves the register at 0 and gives
        /// two zero bytes.
        /// </summary>
        public byte[] ComputeHash(byte[] data)
        {
            return BitConverter.GetBytes(CRC16(data)); 
        }

        private ushort CRC16(byte[] bytes)
        {
            ushort[] Crc16Table = new ushort[256];
            ushort crc;
            ushort data;
            ushort reg = 0;


            for (int i = 0; i < Crc16Table.Length; ++i)
            {
                crc = 0;
                data = (ushort)(i << 8);
                for (int j = 0; j < 8; ++j)
                {
                    // For i = 1, data starts at 0x0100 and only the eighth step reaches bit 15, so
                    // entry 1 becomes 0x1021.
                    if (((crc ^ data) & 0x8000) != 0)
                    {
                        crc = (ushort)((crc << 1) ^ 0x1021);
                    }
                    else
                    {
                        crc = (ushort)(crc << 1);
                    }
                    data = (ushort)(data << 1);
                }
                Crc16Table[i] = crc;
            }


            for (int i = 0; i < bytes.Length; i++)
            {
                // Since & binds tighter than ^, the index is (reg >> 8) ^ bytes[i], which stays
                // within 0..255.
                reg = (ushort)((ushort)(reg << 8) ^ Crc16Table[((ushort)(reg >> 8) ^ 0xff & bytes[i])]);
            }
            return reg;
        }
    }
}
