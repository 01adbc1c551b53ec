using System.Security.Cryptography;
using System.Text;
using HAL.Android.Crypto.Hashing;
using HAL.Android.RSA;
using UTIL.Asymetric;
using UTIL.Cypher;
using UTIL.Cypher.Hashing;
using UTIL.Cypher.KeyParameters;
using DS = UTIL.DependencyService.DependencyService;
using HashAlgorithm = UTIL.Cypher.Hashing.HashAlgorithm;

namespace BleApp.Tests;

/// <summary>
/// DependencyService is static: tests that register in it share this collection.
/// </summary>
[Collection("DependencyService")]
public class HalAndroidEngineTests
{
    [Fact]
    public void Registered_engines_hash_and_encrypt_through_the_UTIL_cyphers()
    {
        DS.UnregisterAll();
        MD5Engine.RegisterDependency();
        SHA256Engine.RegisterDependency();
        RSAEngine.RegisterDependency();

        byte[] abc = Encoding.ASCII.GetBytes("abc");
        Assert.Equal(Convert.FromHexString("900150983cd24fb0d6963f7d28e17f72"), new HashCypher(HashAlgorithm.MD5).ComputeHash(abc));
        Assert.Equal(Convert.FromHexString("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad"), new HashCypher(HashAlgorithm.SHA256).ComputeHash(abc));

        // As EncryptedIO does: public key only; the holder of the private key reads it back.
        using RSA rsa = RSA.Create(2048);
        RSAParameters key = rsa.ExportParameters(true);
        byte[] registerKey = RandomNumberGenerator.GetBytes(16);
        var cypher = new AsymetricCypher(AsymetricAlgorithm.RSA);
        cypher.SetKeyParameters(new RSAKeyParameters { Modulus = key.Modulus, Exponent = key.Exponent });
        byte[] encrypted = cypher.Encrypt(registerKey);

        Assert.Equal(registerKey, rsa.Decrypt(encrypted, RSAEncryptionPadding.Pkcs1));
        IRSAEngine engine = DS.Get<IRSAEngine>();
        engine.SetKeyParameters(new RSAKeyParameters
        {
            Modulus = key.Modulus, Exponent = key.Exponent, D = key.D, P = key.P, Q = key.Q,
            DP = key.DP, DQ = key.DQ, InverseQ = key.InverseQ
        });
        Assert.Equal(registerKey, engine.Decrypt(encrypted));
    }
}
