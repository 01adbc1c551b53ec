using System;
using System.Linq;
using System.Security.Cryptography;
using UTIL.Cypher;
using UTIL.Cypher.Hashing;
using UTIL.Helper;

namespace SAL.BlueConnect.Helper
{
    using MessageArgs = System.Collections.Generic.List<Byte[]>;
    
    internal static class SalCypher
    {
        /// <summary>
        /// Returns a 16-byte MD5 result. A null key or a null argument array gives an empty array
        /// instead of throwing.
        /// </summary>
        public static Byte[] GenerateHMAC(byte[] key, params byte[][] messageArgs)
        {
            // Check if key and/or messageArgs are vanished
            if (key == null || messageArgs == null)
                return new Byte[0];
                
            // const (predefined args)
            // https://en.wikipedia.org/wiki/HMAC#Implementation for standard
            // https://en.wikipedia.org/wiki/MD5#MD5_hashes for b h (l)

            // OUR
            // K0 = K, opad = 0x5c5c5c...5c5c, ipad = 0x363636...3636
            // 
            // HMAC(K, m) = H((K0 ⊕ opad) ∥ H((K0 ⊕ ipad) ∥ m))
            
            // Generate local oPad and iPad to prevent server changes :)
            var oPad = key.ToArray();
            // Both pads are copies of the key, so they are exactly as long as the key. Because
            // ToArray copies first, the caller's key array is never passed to XOR.
            oPad.XOR(0x5C);
            var iPad = key.ToArray();
            iPad.XOR(0x36);
            
            // Using the MD5 variant as it outputs 16 Bytes for the interface layout
            var sal = new HashCypher(UTIL.Cypher.Hashing.HashAlgorithm.MD5);

            // calculate the inner hash
            var m = iPad;
            
            // Arguments are joined in order with no separator. For example, {"ab","c"} and
            // {"a","bc"} produce the same MAC. A null element makes Concat throw
            // ArgumentNullException.
            foreach (var arg in messageArgs)
                m = m.Concat(arg).ToArray();

            var innerHash = sal.ComputeHash(m);
            
            // calculate finale Key Hash
            var b = oPad.Concat(innerHash).ToArray();
            
            return sal.ComputeHash(b);
        }

        /// <summary>
        /// Returns a 32-byte HMAC-SHA256 over all arguments joined in order. A null key or a null
        /// argument array gives an empty array.
        /// </summary>
        public static Byte[] GenerateStandardHMAC(byte[] key, params byte[][] messageArgs)
        {
            Byte[] result = null;
            
            // Check if key and/or messageArgs are vanished
            if (key == null || messageArgs == null)
                return new Byte[0];

            using (HMACSHA256 hmacsha256 = new HMACSHA256(key))
            {
                Byte[] message = new Byte[0];
                
                foreach(var arg in messageArgs)
                    message = message.Concat(arg).ToArray();

                result = hmacsha256.ComputeHash(message);
            }

            return result;
        }
    }
}
