using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.API.Devices.Config;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SAL.BlueConnect.API.Keys
{
    /// <summary>
    /// Interface for authentication keys
    /// </summary>
    public interface IKeyChain
    {
        #region Events

        /// <summary>
        /// OnKeyBlocked and OnKeyCreated carry KeyStateChangedEventArgs, and OnErrorOccured carries
        /// KeyChainErrorEventArgs.
        /// </summary>
        event EventHandler<KeyStateChangedEventArgs> OnKeyBlocked;
        event EventHandler<KeyStateChangedEventArgs> OnKeyCreated;
        event EventHandler<KeyChainErrorEventArgs> OnErrorOccured;
        /// <summary>
        /// OnKeyRemoved is a plain Action, not an EventHandler, so handlers get no sender. The
        /// arguments are a Guid and a set of Guids. A subscriber that expects the EventHandler
        /// pattern must be written differently for this event.
        /// </summary>
        event Action<Guid, ISet<Guid>> OnKeyRemoved;

        /// <summary>
        /// Event if /reset logs are getting new entries to push out in a log list may be external watch, warning: threading awareness
        /// </summary>
        event EventHandler<string> LogListChanged;
        #endregion

        /// <summary>
        /// Gets the device for which was last teached
        /// </summary>
        IDevice LastTeachedDevice { get; }

        /// <summary>
        /// Creates a new root authentication key signed from the reference and stores it in the keychain
        /// The root authentication key does not have a validity
        /// The key acts on a certain property id, since the key is properties-specific. And only in a teach run is updated
        /// </summary>
        /// <param name="device">Device instance where teach procedure will be run</param>
        void RegisterRoot(IDevice device);

        /// <summary>
        /// Registers a new root access key and adds it to the keychain
        /// </summary>
        Task RegisterDerivedRoot(IDevice device, RootAccessKey unlockRootKey);

        /// <summary>
        /// Returns the key for a given device Id
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        List<AuthenticationKey> KeysByDeviceID(Guid deviceId);

        /// <summary>
        /// Returns the key for a given key Id
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="deviceID"></param>
        /// <returns></returns>
        AuthenticationKey KeyById(Guid Id, Guid deviceID);

        /// <summary>
        /// Returns the most permitted key of a device
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        AuthenticationKey MostPermittedKeyOfDevice(Guid deviceId);

        /// <summary>
        /// Gets possible permitted keys of the specified device
        /// </summary>
        /// <param name="deviceId">Device identifier</param>
        /// <returns></returns>
        IList<AuthenticationKey> MostPermittedKeysOfDevice(Guid deviceId);

        /// <summary>
        /// Create a new onetime key and stores it in the keychain
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="rootId"></param>
        /// <param name="validFrom"></param>
        /// <param name="validUntil"></param>
        /// <exception cref="PropertyIdNullException">Throws exception if propertyId is not set</exception>
        /// <returns></returns>
        Task<AuthenticationKey> CreateOneTimeKey(Guid deviceID, ushort rootId, DateTime validFrom, DateTime validUntil);

        /// <summary>
        /// Creates a new root access key for further device registration
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="rootId"></param>
        /// <param name="validFrom"></param>
        /// <param name="validUntil"></param>
        /// <exception cref="PropertyIdNullException">Throws exception if propertyId is not set</exception>
        /// <returns></returns>
        RootAccessKey CreateRootAccessKey(Guid deviceID, ushort rootId, DateTime validFrom, DateTime validUntil);

        /// <summary>
        /// Create a new user key and stores it in the keychain
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="rootId"></param>
        /// <param name="validFrom"></param>
        /// <param name="validUntil"></param>
        /// <exception cref="PropertyIdNullException">Throws exception if propertyId is not set</exception>
        /// <returns></returns>
        Task<AuthenticationKey> CreateUserKey(Guid deviceID, ushort rootId, DateTime validFrom, DateTime validUntil);

        /// <summary>
        /// Blocks the given key and updates it in the keychain
        /// </summary>
        /// <param name="device"></param>
        /// <param name="key"></param>
        void BlockKey(IDevice device, AuthenticationKey key);

        /// <summary>
        /// Adds a register key for querying device's settings
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="registerKey"></param>
        void AddRegisterKey(Guid deviceID, string registerKey);

        /// <summary>
        /// Adds publicRegistrationKey for device registration
        /// </summary>
        void AddPublicRegistrationKey(Guid deviceID, string registrationKey);

        /// <summary>
        /// Updates an existing key in the keychain
        /// </summary>
        /// <param name="device"></param>
        /// <param name="key"></param>
        bool AddKeyForDevice(IDevice device, AuthenticationKey key);

        /// <summary>
        /// Gets the register key
        /// </summary>
        /// <param name="deviceID"></param>
        /// <returns></returns>
        AuthenticationKey RegistrationKeyForDevice(Guid deviceID);

        /// <summary>
        /// Creates a key and return it as an exchange format
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="deviceName"></param>
        /// <param name="key"></param>
        /// <param name="serverConfiguration"></param>
        /// <returns></returns>
        Task<string> ExchangeKey(Guid deviceID, string deviceName, AuthenticationKey key, IConfig serverConfiguration);
        /// <summary>
        /// Unlike ExchangeKey, this takes no key as input. Instead it takes a validity window from
        /// validFrom to validUntil, so the root access key is produced from these values inside the
        /// call.
        /// </summary>
        Task<string> ExchangeRootAccessKey(Guid deviceID, string deviceName, IConfig serverConfiguration, DateTime validFrom, DateTime validUntil);

        /// <summary>
        /// Loads key from a backend server based on an access token and configuration
        /// </summary>
        /// <param name="accessToken"></param>
        /// <param name="serverConfiguration"></param>
        Task<KeyChainExchange> LoadKeyFromServer(string accessToken, IConfig serverConfiguration);

        /// <summary>
        /// Export the key chain to a serialized string
        /// </summary>
        Task<string> ExportKeyChain();

        /// <summary>
        /// Exports a specific key as serialized string
        /// </summary>
        Task<string> ExportKey(Guid deviceID, string deviceName, AuthenticationKey key);

        /// <summary>
        /// Exports a key for a specific device
        /// </summary>
        Task<string> ExportKeysForDevice(Guid deviceID, string deviceName, params AuthenticationKey[] keys);

        /// <summary>
        /// Exports a specific device as serialized string
        /// </summary>
        DeviceExchange ExportDevice(Guid deviceID);

        /// <summary>
        /// Updates all keys for a given device in keychain by its deviceId
        /// </summary>
        Task<int> UpdateKeysForDeviceWithDeviceId(IDevice device);

        /// <summary>
        /// Imports a keychain from a serialized string and adds the keys to the existing keychain
        /// </summary>
        Task ImportKeys(string serializedKeys);

        /// <summary>
        /// Import a keychain from a KeyChainExchange
        /// </summary>
        /// <param name="keyChainExchange"></param>
        void ImportKeys(KeyChainExchange keyChainExchange);

        /// <summary>
        /// Deletes a key from the keychain based on its Id
        /// </summary>
        void DeleteKeyById(Guid Id, Guid deviceID);

        /// <summary>
        /// Takes an access token together with a device id. It has no return value, so any failure
        /// cannot be reported through a result.
        /// </summary>
        void AddAccessCode(string accessToken, Guid deviceID);

        /// <summary>
        /// Put serialized data to server
        /// </summary>
        /// <param name="serializedDataString"></param>
        /// <param name="serverConfiguration"></param>
        /// <returns></returns>
        Task<string> PutDataToServer(string serializedDataString, IConfig serverConfiguration);
    }

    /// <summary>
    /// Enumeration encapsulating keychain errors
    /// </summary>
    public enum KeyChainError
    {
        /// <summary>
        /// One value per kind of keychain failure, reported through OnErrorOccured via
        /// KeyChainErrorEventArgs. Values are implicit, numbered 0 to 3.
        /// </summary>
        KEY_CREATION_FAILED,
        KEY_BLOCKING_FAILED,
        KEY_EXCHANGE_FAILED,
        KEY_DOWNLOADING_FAILED
    }
}
