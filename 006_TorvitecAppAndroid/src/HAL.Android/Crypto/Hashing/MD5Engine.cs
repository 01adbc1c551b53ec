/*
 * Makes MD5 hashing available through the dependency service; ComputeHash returns the 16-byte
 * digest of the whole input array.
 */
using System.Security.Cryptography;
using UTIL.Crypto.Hashing;
using UTIL.DependencyService;

namespace HAL.Android.Crypto.Hashing
{
    public class MD5Engine : IMD5Engine
    {
        public static void RegisterDependency()
        {
            DependencyService.Register<IMD5Engine, MD5Engine>(true);
        }

        public byte[] ComputeHash(byte[] data)
        {
            return MD5.HashData(data);
        }
    }
}
