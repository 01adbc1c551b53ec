/*
 * Algorithms that AsymetricCypher can build; RSA is the only member.
 */
namespace UTIL.Cypher
{
    public enum AsymetricAlgorithm
    {
        RSA
    }
}
