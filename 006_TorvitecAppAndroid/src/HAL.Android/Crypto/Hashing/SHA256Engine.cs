/*
 * Makes SHA-256 hashing available through the dependency service; ComputeHash returns the 32-byte
 * digest of the whole input array.
 */
using System.Security.Cryptography;
using UTIL.Crypto.Hashing;
using UTIL.DependencyService;

namespace HAL.Android.Crypto.Hashing
{
    public class SHA256Engine : ISHA256Engine
    {
        public static void RegisterDependency()
        {
            DependencyService.Register<ISHA256Engine, SHA256Engine>(true);
        }

        public byte[] ComputeHash(byte[] data)
        {
            return SHA256.HashData(data);
        }
    }
}
