using UTIL.Cypher.KeyParameters;

namespace GALDALIA.X._4_HAL.Asymetric
{
    /// <summary>
    /// This interface describes how the integration of a hardware backed security
    /// API should look like.
    /// 
    /// It is used to get a native implementation from the SOI library to use the operating 
    /// system security API.
    /// 
    /// using BC.X._4_HAL.Asymetric;
	/// using UTIL.Cypher;
	/// using UTIL.DependencyService;
    ///
    /// ICryptoEngine cryptoEngine = DependencyService.Get<ICryptoEngine>();
	/// cryptoEngine.SetKeyParameters(new NoKeyParameters());
    /// </summary>
    public interface ICryptoEngine
    {
        /// <summary>
        /// Set the <see cref="KeyParameters"/> that should be used for the encryotion or decryption.
        /// </summary>
        /// <param name="parameters">Parameters that are used for the encryption/decryption.</param>
        void SetKeyParameters(IKeyParameters parameters);
        /// <summary>
        /// Encrypts the given data.
        /// </summary>
        /// <param name="data">Data to encrypt</param>
        /// <returns>Encrypted data</returns>
        byte[] Encrypt(byte[] data);
        /// <summary>
        /// Decrypts the given data.
        /// </summary>
        /// <param name="data">Data to decrypt</param>
        /// <returns>Decrypted data</returns>
        byte[] Decrypt(byte[] data);
    }
}
