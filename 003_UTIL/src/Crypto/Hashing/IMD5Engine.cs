namespace UTIL.Crypto.Hashing
{
    /// <summary>
    /// The MD5 <see cref="IHashEngine"/> a platform registers for <see cref="UTIL.Cypher.Hashing.HashCypher"/>.
    /// </summary>
    public interface IMD5Engine : IHashEngine
    {
    }
}
