/*
 * Contract for turning a byte array into its hash bytes, used by HashCypher.
 */
namespace UTIL.Crypto.Hashing
{
    public interface IHashEngine
    {
        byte[] ComputeHash(byte[] data);
    }
}
