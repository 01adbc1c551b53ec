namespace UTIL.Asymetric
{
    /// <summary>
    /// The RSA <see cref="ICryptoEngine"/> a platform registers for <see cref="UTIL.Cypher.AsymetricCypher"/>.
    /// </summary>
    public interface IRSAEngine : ICryptoEngine
    {
    }
}
