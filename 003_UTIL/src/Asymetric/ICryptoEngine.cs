using UTIL.Cypher;
using UTIL.Cypher.KeyParameters;

namespace UTIL.Asymetric
{
	/// <summary>
	/// This interface is used to represent a asymmetric crypto-algorithem e.g. RSA
	/// </summary>
	public interface ICryptoEngine
	{
		/// <summary>
		/// Keys arrive here after construction, since DependencyService.Get builds non-singleton
		/// engines without arguments.
		/// </summary>
		void SetKeyParameters(IKeyParameters parameters);
		byte[] Encrypt(byte[] data);
		byte[] Decrypt(byte[] data);
	}
}
