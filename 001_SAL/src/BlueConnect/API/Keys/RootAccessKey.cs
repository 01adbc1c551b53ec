using System;
using SAL.BlueConnect.API.Devices.Config;

namespace SAL.BlueConnect.API.Keys
{
    /// <summary>
    /// Stores root access key properties and functionality
    /// </summary>
    public class RootAccessKey : OneTimeKey
    {
        /// <summary>
        /// Creates a new root access key object
        /// </summary>
        /// <param name="keyInfo">Origin of the key (Outside, Embedded, Both)</param>
        /// <param name="creationDate">Creation date of the key</param>
        /// <param name="keyData">32 Byte one time key data</param>
        /// <param name="rootId">RootID of the associated root key</param>
        /// <param name="validFrom">Validity start</param>
        /// <param name="validUntil">Validity end</param>
        /// <param name="otkId">One time key ID</param>
        public RootAccessKey(KeyInfo keyInfo, DateTime creationDate, byte[] keyData, ushort rootId, DateTime validFrom, DateTime validUntil, ushort otkId) 
            : base(keyInfo, creationDate, keyData, rootId, validFrom, validUntil, otkId)
        {
            // Overrides the ONE_TIME_KEY type that the base constructor set.
            Type = KeyType.ROOT_ACCESS_KEY;
        }

        /// <summary>
        /// Creates a new root access key object
        /// </summary>
        /// <param name="keyInfo">Origin of the key (Outside, Embedded, Both)</param>
        /// <param name="creationDate">Creation date of the key</param>
        /// <param name="keyData">32 Byte one time key data</param>
        /// <param name="keyId">Key ID</param>
        /// <param name="keyState">The state of the key (new, used, deleted)</param>
        /// <param name="validFrom">Validity start</param>
        /// <param name="validUntil">Validity end</param>
        public RootAccessKey(KeyInfo keyInfo, DateTime creationDate, byte[] keyData, Guid keyId, DateTime validFrom, DateTime validUntil, KeyState keyState)
            : base(keyInfo, creationDate, keyData, keyId, validFrom, validUntil, keyState)
        {
            // Overrides the ONE_TIME_KEY type that the base constructor set; the IDs are parsed by
            // the base.
            Type = KeyType.ROOT_ACCESS_KEY;
        }

        public override string ToString()
        {
            return String.Format("[RootAccessKey: UserID={0}, OtkID={1}, ValidFrom={2}, ValidUntil={3}, RootId = {4}, KeyData={5}]",
                                    UserID,
                                    OtkID,
                                    ValidFrom,
                                    ValidUntil,
                                    RootID,
                                    BitConverter.ToString(Data));
        }
    }
}
