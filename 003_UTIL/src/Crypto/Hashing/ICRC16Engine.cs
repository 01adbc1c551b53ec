namespace UTIL.Crypto.Hashing
{
    /// <summary>
    /// The CRC16 <see cref="IHashEngine"/> a platform registers for <see cref="UTIL.Cypher.Hashing.HashCypher"/>.
    /// </summary>
    public interface ICRC16Engine : IHashEngine
    {
    }
}
