/*
 * Picks a registered hash engine by HashAlgorithm at construction and forwards ComputeHash to it.
 * Each case resolves a different interface from DependencyService. A cypher can therefore be
 * constructed only for an algorithm whose engine interface is registered; the others throw when
 * Get finds no entry.
 */
using System;
using UTIL.Crypto.Hashing;

using UTIL.Debug;
using UTIL.Logging;
using UTIL.DependencyService;

namespace UTIL.Cypher.Hashing
{
	public class HashCypher
    {
        private IHashEngine _hal_HashEngine;

        public HashAlgorithm Algorithm { get; private set; }

        public HashCypher(HashAlgorithm algorithm)
        {
            Algorithm = algorithm;

            switch (Algorithm)
            {
                case HashAlgorithm.MD5:
                    _hal_HashEngine = DependencyService.DependencyService.Get<IMD5Engine>();
                    break;
                case HashAlgorithm.SHA256:
                    _hal_HashEngine = DependencyService.DependencyService.Get<ISHA256Engine>();
                    break;
                case HashAlgorithm.CRC16:
                    _hal_HashEngine = DependencyService.DependencyService.Get<ICRC16Engine>();
                    break;
                // Reached only by a value outside the enum, such as a cast integer.
                default:
                    throw new ArgumentException($"No implementation for Algorithm '{algorithm}' found!");
            }
        }

        public byte[] ComputeHash(byte[] data)
        {
            return _hal_HashEngine.ComputeHash(data);
        }
    }
}
