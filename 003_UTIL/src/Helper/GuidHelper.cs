using System;
using System.Text;

namespace UTIL.Helper
{
    public static class GuidHelper
    {
        /// <summary>
        /// Reads the first two bytes of Guid.ToByteArray as a little-endian-layout UInt16.
        /// </summary>
        public static ushort ToUInt16(this Guid target)
        {
            return BitConverter.ToUInt16(target.ToByteArray(), 0);
        }

        /// <summary>
        /// Create a Guid from host/name
        /// </summary>
        /// <param name="host">The host/name</param>
        /// <returns>A created Guid (if the host/name is empty or null -> Guid.Empty)</returns>
        public static Guid CreateIdFromHost(string host)
        {
            if (String.IsNullOrEmpty(host))
            {
                return Guid.Empty;
            }
            // The UTF-8 bytes are cut or zero-padded to 16, so hosts that share their first 16
            // bytes map to the same Guid.
            byte[] id = Encoding.UTF8.GetBytes(host);

            if (id.Length > 16)
            {
                // when ID is too big, only use the first 16 characters
                byte[] bytes = new byte[16];
                System.Buffer.BlockCopy(id, 0, bytes, 0, 16);
                id = bytes;
            }
            else if (id.Length < 16)
            {
                // when ID is too small, extend it with 0
                byte[] bytes = new byte[16];
                id.CopyTo(bytes, 0);
                id = bytes;
            }

            return new Guid(id);
        }

        public static Guid CreateIdFromUrl(Uri url)
        {
            if (url == null)
            {
                return new Guid();
            }
            return CreateIdFromHost(url.Host);
        }

        /// <summary>
        /// Layout is byte 0 class, byte 1 id, bytes 2 to 9 the serial in BitConverter order, bytes
        /// 10 to 15 zero.
        /// </summary>
        public static Guid GuidFromSerialNo(byte productClass, byte productId, ulong serialnumber)
        {
            byte[] bytes = new byte[16];
            byte[] serialRaw = BitConverter.GetBytes(serialnumber);

            bytes[0] = productClass;
            bytes[1] = productId;
            System.Buffer.BlockCopy(serialRaw, 0, bytes, 2, serialRaw.Length);
            return new Guid(bytes);
        }
    }
}
