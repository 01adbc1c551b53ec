namespace UTIL.Crypto.Hashing
{
    /// <summary>
    /// The SHA256 <see cref="IHashEngine"/> a platform registers for <see cref="UTIL.Cypher.Hashing.HashCypher"/>.
    /// </summary>
    public interface ISHA256Engine : IHashEngine
    {
    }
}
