/*
 * Checks an RSA signature over registerKey, using a public key given in encoded form. BouncyCastle
 * decodes registrationKey, converts it to .NET RSAParameters and imports it into an
 * RSACryptoServiceProvider. That provider's VerifyData hashes registerKey with the chosen
 * algorithm and compares the result against the signature. Key parsing and import run before the
 * try block, so their exceptions reach the caller, while exceptions raised during verification are
 * logged and yield false.
 */
using System;
using BC = Org.BouncyCastle;
using System.Security.Cryptography;
using UTIL.Debug;
using UTIL.Logging;
using UTIL.Cypher.Hashing;
using UTIL.Extensions;

namespace UTIL.Cypher
{
	public class SignatureVerification
    {        
        public static bool VerifySignature(byte[] signature, byte[] registrationKey, byte[] registerKey, Hashing.HashAlgorithm algorithm)
        {
            BC.Crypto.AsymmetricKeyParameter key = BC.Security.PublicKeyFactory.CreateKey(registrationKey);

            RSACryptoServiceProvider cryptoProvider = new RSACryptoServiceProvider();

            BC.Crypto.Parameters.RsaKeyParameters rsaKeyParams = key as BC.Crypto.Parameters.RsaKeyParameters;

            RSAParameters rsaParameters;

            rsaParameters = BC.Security.DotNetUtilities.ToRSAParameters(rsaKeyParams);

            cryptoProvider.ImportParameters(rsaParameters);

            try
            {
                return algorithm switch
                {
                    Hashing.HashAlgorithm.CRC16 => cryptoProvider.VerifyData(registerKey, "CRC16", signature),
                    Hashing.HashAlgorithm.MD5 => cryptoProvider.VerifyData(registerKey, "MD5", signature),
                    Hashing.HashAlgorithm.SHA256 => cryptoProvider.VerifyData(registerKey, "SHA256", signature),
                    _ => false,
                };
            }
            catch (Exception e)
            {
                // Only the exception message is logged; the method then falls through to return
                // false.
                Log.Debug(e.Message);
            }
            return false;
        }
    }
}
