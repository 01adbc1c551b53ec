using System;
using System.Linq;

namespace SAL.BlueConnect.API.Keys
{
    public static class KeyChainExtensions
    {
        /// <summary>
        /// The root key of the device, or null when the key chain holds none.
        /// </summary>
        public static AuthenticationKey RootKeyByDevice(this IKeyChain keyChain, Guid deviceId)
        {
            return keyChain.KeysByDeviceID(deviceId)?.FirstOrDefault(key => key.Type == KeyType.ROOT_KEY);
        }
    }
}
