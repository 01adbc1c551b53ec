using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using PAL.RemoteDevices;
using PAL.Streaming;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.Cache;
using SAL.BlueConnect.IO.Router;
using SAL.BlueConnect.IO.Signed;
using UTIL.Cypher;
using UTIL.Cypher.KeyParameters;
using UTIL.Logging;

namespace SAL.BlueConnect.IO.Encrypted
{
    /// <summary>
    /// IO service 0x02 (SET_REGISTER_KEY): creates a new register key, keeps it in the cache and
    /// sends it to the device encrypted with the device's public registration key (RSA), the key
    /// of the command. The device then signs REGISTER_ROOT's answer with it and masks the root key.
    /// </summary>
    internal class EncryptedIO : IOBase
    {
        public EncryptedIO(IOCache cache) : base(cache)
        {
        }

        /// <summary>
        /// The device's answer carries nothing to keep; it ends the command.
        /// </summary>
        public override IOResponseState ReadPackage(RemoteDevice device, Stream inStream)
        {
            return new IOResponseState(true);
        }

        public override bool WriteNotification(RemoteDevice device, NotifingStream outStream, DeviceAction action, DeviceCommand command)
        {
            return WriteNotificationAsync(device, outStream, action, command).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Package data: command id (UInt16, the action's low word) followed by the encrypted key.
        /// </summary>
        public override async Task<bool> WriteNotificationAsync(RemoteDevice device, NotifingStream outStream, DeviceAction action, DeviceCommand command)
        {
            if (command.Key?.Data == null)
            {
                Log.Warn("No registration key to encrypt the register key with (" + action + ")");
                return false;
            }

            byte[] registerKey = new byte[SignedIOConstants.SIZE_REGISTER_KEY];
            RandomNumberGenerator.Fill(registerKey);
            byte[] encrypted;
            try
            {
                encrypted = await Task.Run(() => Encrypt(command.Key.Data, registerKey)).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Log.Error("Encrypting the register key failed: " + ex.Message);
                return false;
            }
            cache.RegisterKey = registerKey;

            byte[] data = new byte[2 + encrypted.Length];
            Buffer.BlockCopy(BitConverter.GetBytes((ushort)((uint)action & 0xFFFF)), 0, data, 0, 2);
            Buffer.BlockCopy(encrypted, 0, data, 2, encrypted.Length);
            new PackageWriter(outStream).Send(IORouter.IO_ID_ENCRYPTED, data);
            return true;
        }

        private static byte[] Encrypt(byte[] publicKey, byte[] data)
        {
            var rsaKey = (RsaKeyParameters)PublicKeyFactory.CreateKey(publicKey);
            var cypher = new AsymetricCypher(AsymetricAlgorithm.RSA);
            cypher.SetKeyParameters(new RSAKeyParameters
            {
                Modulus = rsaKey.Modulus.ToByteArrayUnsigned(),
                Exponent = rsaKey.Exponent.ToByteArrayUnsigned()
            });
            return cypher.Encrypt(data);
        }
    }
}
