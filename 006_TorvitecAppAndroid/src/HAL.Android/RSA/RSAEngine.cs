using System.Security.Cryptography;
using UTIL.Asymetric;
using UTIL.Cypher.KeyParameters;
using UTIL.DependencyService;
using Rsa = System.Security.Cryptography.RSA;

namespace HAL.Android.RSA
{
    /// <summary>
    /// RSA with PKCS#1 v1.5 padding. Registered per instance (not as singleton), since each
    /// cypher sets its own key.
    /// </summary>
    public class RSAEngine : IRSAEngine
    {
        private RSAParameters _parameters;

        public static void RegisterDependency()
        {
            DependencyService.Register<IRSAEngine, RSAEngine>();
        }

        /// <summary>
        /// Only modulus and exponent given make a public key; the private parts make a private key.
        /// </summary>
        public void SetKeyParameters(IKeyParameters parameters)
        {
            RSAKeyParameters key = (RSAKeyParameters)parameters;
            _parameters = new RSAParameters
            {
                Modulus = key.Modulus,
                Exponent = key.Exponent,
                D = key.D,
                P = key.P,
                Q = key.Q,
                DP = key.DP,
                DQ = key.DQ,
                InverseQ = key.InverseQ
            };
        }

        public byte[] Encrypt(byte[] data)
        {
            using Rsa rsa = Rsa.Create(_parameters);
            return rsa.Encrypt(data, RSAEncryptionPadding.Pkcs1);
        }

        public byte[] Decrypt(byte[] data)
        {
            using Rsa rsa = Rsa.Create(_parameters);
            return rsa.Decrypt(data, RSAEncryptionPadding.Pkcs1);
        }
    }
}
