/*
 * Selects the engine that HashCypher resolves and the hash name that SignatureVerification passes
 * to VerifyData.
 */
namespace UTIL.Cypher.Hashing
{
    public enum HashAlgorithm
    {
        MD5,
        SHA256,
        CRC16
    }
}
