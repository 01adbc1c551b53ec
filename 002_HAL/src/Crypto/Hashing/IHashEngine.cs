namespace HAL.Crypto.Hashing
{
    /// <summary>
    /// Description for the hashing interface that provides functionalities for hashing data. 
    /// </summary>
    public interface IHashEngine
    {
        /// <summary>
        /// Generates a hash value for the passed data.
        /// </summary>
        /// <param name="data">Data that should be used for the hash generation.</param>
        /// <returns>Generated hash value as a byte array.</returns>
        byte[] ComputeHash(byte[] data);
    }
}
