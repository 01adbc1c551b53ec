/*
 * Wraps an asymmetric engine chosen by algorithm and forwards key setup and encryption to it. The
 * constructor resolves IRSAEngine from DependencyService, so an implementation must be registered
 * first or construction throws. The cypher keeps no key state of its own: keys passed to
 * SetKeyParameters live only in the resolved engine.
 */
using System;
using BC = Org.BouncyCastle;
using System.Security.Cryptography;
using UTIL.Debug;
using UTIL.Logging;
using UTIL.Asymetric;
using UTIL.DependencyService;
using UTIL.Cypher.KeyParameters;

namespace UTIL.Cypher
{
	public class AsymetricCypher
    {
        private IRSAEngine _hal_CryptoEngine;
        
        public AsymetricAlgorithm Algorithm { get; private set; }

        public AsymetricCypher(AsymetricAlgorithm algorithm)
        {
            Algorithm = algorithm;

            switch (Algorithm)
            {
                case AsymetricAlgorithm.RSA:
                    // Whether each cypher gets its own engine depends on whether IRSAEngine was
                    // registered as a singleton.
                    _hal_CryptoEngine = DependencyService.DependencyService.Get<IRSAEngine>();
                    break;
                default:
                    throw new ArgumentException($"No implementation for Algorithm '{algorithm}' found!");
            }
        }

        public void SetKeyParameters(IKeyParameters parameters)
        {
            _hal_CryptoEngine.SetKeyParameters(parameters);
        }

        public byte[] Encrypt(byte[] data)
        {
            return _hal_CryptoEngine.Encrypt(data);
        }
    }
}
