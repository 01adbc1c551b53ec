/*
 * Keeps the authentication keys of each device in the shared IOCache and turns them into device
 * commands, derived keys and server exchanges. Creation methods find a device's root key from its
 * 16-bit root id and take the next free one-time or user id from stored MaxOtkID/MaxUserID
 * counters. They then build a payload, derive the key data with SalCypher's HMAC and add the key
 * to _dataCache.Keys. Registration and blocking build DeviceCommand objects for the DeviceExplorer
 * and report failures through OnErrorOccured. Export and import move keys as KeyChainExchange
 * JSON, carrying root-key counters along, and the server methods send that JSON or an access token
 * through the TransferManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.API.Devices.Config;
using SAL.BlueConnect.Cache;
using SAL.BlueConnect.Helper;
using SAL.BlueConnect.IO.Router;
using SAL.DynamicStorage;
using UTIL.Logging;
using UTIL.StateReportHandling;
using PAL.StorageInterface.Interfaces;
using PAL.TransferStream;


namespace SAL.BlueConnect.API.Keys
{
    public class KeyChain : IKeyChain
    {
        /// <summary>
        /// Extra HMAC input when deriving a plain one-time key, so its data differs from a root
        /// access key built from the same root and payload.
        /// </summary>
        private const byte OTK_DEFAULT = 0x01;

        /// <summary>
        /// Extra HMAC input for root access keys; CreateRootAccessKey passes it where the one-time
        /// key methods pass OTK_DEFAULT.
        /// </summary>
        private const byte OTK_ROOT_ACCESS = 0x02;

        /// <summary>
        /// Shared cache holding the key store, log list, registration key, signature and storage
        /// settings; every key change made here goes through it.
        /// </summary>
        IOCache _dataCache;

        /// <summary>
        /// Receives the command sequences and single commands sent to devices.
        /// </summary>
        DeviceExplorer _deviceExplorer;

        /// <summary>
        /// Used by both server methods; PutDataToServer creates one when it is null and keeps it
        /// for later calls.
        /// </summary>
        TransferManager _transferManager;
        
        /// <summary>
        /// Set by RegisterRoot and RegisterDerivedRoot just before their sequence is sent, whether
        /// or not the device later accepts it.
        /// </summary>
        IDevice _lastTeachedDevice = null;


        public IDevice LastTeachedDevice => _lastTeachedDevice;


        /// <summary>
        /// Each event starts with an empty delegate, so raising it needs no null check even when
        /// nobody has subscribed.
        /// </summary>
        public event EventHandler<KeyStateChangedEventArgs> OnKeyBlocked = delegate { };

        public event EventHandler<KeyStateChangedEventArgs> OnKeyCreated = delegate { };

        public event EventHandler<KeyChainErrorEventArgs> OnErrorOccured = delegate { };

        public event Action<Guid, ISet<Guid>> OnKeyRemoved = delegate { };

        public event EventHandler<string> LogListChanged = delegate { };

        /// <summary>
        /// Subscribes to the cache's property and key events, so the log, creation and removal
        /// events of this class are driven by changes in the cache.
        /// </summary>
        internal KeyChain(IOCache dataCache, IDeviceExplorer deviceExplorer, TransferManager transferManager)
        {
            _dataCache = dataCache;

            _dataCache.OnPropertyChanged += _dataCache_OnPropertyChanged;

            _deviceExplorer = deviceExplorer as DeviceExplorer;

            // Forwards the cache's creation event with this key chain as sender.
            _dataCache.Keys.OnKeyCreated += (sender, e) => {
                OnKeyCreated(this, e);
            };

            _dataCache.Keys.OnKeyRemoved += Keys_OnKeyRemoved;

            _transferManager = transferManager;
        }

        /// <summary>
        /// Runs on every property change of the cache, not only log changes, and always passes the
        /// newest log entry.
        /// </summary>
        private void _dataCache_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            LogListChanged(this, _dataCache.LogList.LastEntry());
        }

        /// <summary>
        /// Sends the stored registration key followed by the register-root command as one sequence.
        /// Without a registration key holding data it only raises KEY_CREATION_FAILED and sends
        /// nothing. Success is not reported; only a failed sequence comes back, through
        /// OnErrorOccured.
        /// </summary>
        public void RegisterRoot(IDevice device)
        {
            AuthenticationKey registerKey = this.RegistrationKeyForDevice(device.DeviceId);

            if (registerKey == null || registerKey.Data == null)
            {
                OnErrorOccured(this, new KeyChainErrorEventArgs(
                                            KeyChainError.KEY_CREATION_FAILED, 
                                            "No RegisterKey for Device"));
                return;
            }

            // Stored in the cache before sending, so it is already available while the sequence
            // runs.
            _dataCache.RegistrationKey = registerKey.Data;
                
            IOActionSequence sequence = new IOActionSequence(
                                            _deviceExplorer.GetRemoteDeviceForDevice(device), 
                                            new DeviceCommand[] {
                                                DeviceCommand.RegisterKey(device, registerKey.Data), 
                                                DeviceCommand.RegisterRoot()
                                            });

            sequence.OnSequenceFailed += (sender, result) => {
                OnErrorOccured(this, new KeyChainErrorEventArgs(
                                            KeyChainError.KEY_CREATION_FAILED,
                                            "RegisterRoot failed with result '" + result.ToString("G") + "'"));
            };

            // Both updated before sending, so they reflect this registration even before the
            // device has answered.
            _lastTeachedDevice = device;
            _dataCache.Signature?.Clear();

            _deviceExplorer.SendActionSequence(sequence, device);
        }

        /// <summary>
        /// Registers the device through a root access key and returns a task that ends with the
        /// sequence. Invalid arguments or a missing registration key raise KEY_CREATION_FAILED and
        /// return an already faulted task instead of throwing.
        /// </summary>
        public Task RegisterDerivedRoot(IDevice device, RootAccessKey unlockRootKey)
        {
            if (device == null || device == Device.Empty || 
                unlockRootKey == null || unlockRootKey == AuthenticationKey.Empty)
            {
                OnErrorOccured(this, new KeyChainErrorEventArgs(
                    KeyChainError.KEY_CREATION_FAILED, string.Format("Parameters in method {0} are not valid", nameof(RegisterDerivedRoot))));
                return Task.FromException(new ArgumentException("Parameters are not valid"));
            }

            AuthenticationKey registerKey = this.RegistrationKeyForDevice(device.DeviceId);
            if (registerKey == null || registerKey == AuthenticationKey.Empty)
            {
                OnErrorOccured(this, new KeyChainErrorEventArgs(
                    KeyChainError.KEY_CREATION_FAILED, string.Format("{0}: RegisterKey not found", nameof(RegisterDerivedRoot))));
                return Task.FromException(new InvalidOperationException("RegisterKey not found"));
            }

            // The first command carries the root access key so the device accepts the following
            // steps; the order unlock, register derived key, register root is part of the
            // exchange.
            DeviceCommand unlockRootCommand = DeviceCommand.RegisterRoot();
            unlockRootCommand.Key = unlockRootKey;

            IOActionSequence sequence = new IOActionSequence(
                                            _deviceExplorer.GetRemoteDeviceForDevice(device),
                                            new DeviceCommand[] {
                                                unlockRootCommand,
                                                DeviceCommand.RegisterKeyForDerivedRoot(device, registerKey.Data, unlockRootKey),
                                                DeviceCommand.RegisterRoot()                                                
                                            });

            // Bridges the sequence's events to a Task; TrySet calls keep a second signal from
            // throwing.
            var tcs = new TaskCompletionSource<bool>();
            sequence.OnSequenceFailed += (sender, e) => {
                OnErrorOccured(this, new KeyChainErrorEventArgs(
                    KeyChainError.KEY_CREATION_FAILED,
                    "RegisterDerivedRoot failed with result '" + e.ToString("G") + "'"));
                tcs.TrySetException(new Exception("RegisterDerivedRoot failed with result '" + e.ToString("G") + "'"));
            };

            sequence.OnSequenceComplete += (sender, e) => tcs.TrySetResult(true);

            _lastTeachedDevice = device;
            _dataCache.RegistrationKey = registerKey.Data;
            _dataCache.Signature?.Clear();
            _deviceExplorer.SendActionSequence(sequence, device);

            return tcs.Task;
        }

        /// <summary>
        /// Returns a new list, so callers may add or remove entries without changing the list the
        /// cache handed out.
        /// </summary>
        public List<AuthenticationKey> KeysByDeviceID(Guid deviceId)
        {
            List<AuthenticationKey> resultList = new List<AuthenticationKey>();
            List<AuthenticationKey> queryList = _dataCache.Keys.KeysByDevice(deviceId);

            for (int i = 0; i < queryList.Count; i++) {
                resultList.Add(queryList[i]);
            }

            return resultList;
        }

        /// <summary>
        /// Splits the id: bytes 8 and 9 of Guid.ToByteArray are product class and product id, bytes
        /// 0 to 7 are read as an unsigned 64-bit serial. Example: class 3, id 12, serial 4711 gives
        /// "3124711"; with both bytes zero only "4711" is returned. The parts are joined with no
        /// separator.
        /// </summary>
        public static string DeviceSerialNoFromDeviceId(Guid deviceId)
        {
            byte[] btSerial = deviceId.ToByteArray();

            if (btSerial[8] == 0 && btSerial[9] == 0)
                return BitConverter.ToUInt64(deviceId.ToByteArray(), 0).ToString();

            int productClass = btSerial[8];
            int productId = btSerial[9];
            ulong serialNo = BitConverter.ToUInt64(btSerial, 0);
            return productClass.ToString() + productId.ToString() + serialNo.ToString();
        }


        /// <summary>
        /// Linear search through a copy of the device's keys; returns AuthenticationKey.Empty,
        /// never null, when no key has that Id.
        /// </summary>
        public AuthenticationKey KeyById(Guid Id, Guid deviceID)
        {
            List<AuthenticationKey> availableKeys = this.KeysByDeviceID(deviceID);

            foreach (AuthenticationKey key in availableKeys)
            {
                if (key.Id == Id)
                    return key;
            }
            return AuthenticationKey.Empty;
        }

        /// <summary>
        /// Both lookups are answered by the cache's key store.
        /// </summary>
        public AuthenticationKey MostPermittedKeyOfDevice(Guid deviceId)
        {
            return _dataCache.Keys.MostPermittedKeyOfDevice(deviceId);
        }

        public IList<AuthenticationKey> MostPermittedKeysOfDevice(Guid deviceId)
        {
            return _dataCache.Keys.MostPermittedKeysOfDevice(deviceId);
        }


        /// <summary>
        /// Derives a one-time key from a root key of the device and stores it. The root key's Id is
        /// a Guid whose first 14 bytes are zero and whose last two hold rootId; for rootId 1 on a
        /// little-endian machine that is byte 14 = 1, byte 15 = 0. The returned task is already
        /// completed.
        /// </summary>
        public Task<AuthenticationKey> CreateOneTimeKey(Guid deviceID, ushort rootId, DateTime validFrom, DateTime validUntil)
        {
            byte[] id = new byte[16];
            BitConverter.GetBytes(rootId).CopyTo(id, 14);
            Guid rootID = new Guid(id);
            AuthenticationKey rootKey = KeyById(rootID, deviceID);
            
            // The new id is one above the stored maximum for this device and root; with no record
            // the maximum counts as zero, so the first key gets id 1. A ushort at 65535 wraps to 0
            // in the default unchecked context.
            MaxOtkID maxKeyId = GetMaxOtkFromKeysForDeviceAndRoot(deviceID, rootId);
            ushort nextOtkId = (ushort)maxKeyId.MaxOtkId;
            nextOtkId++;
            
            // Layout: byte 0 fixed, bytes 1 to 8 validFrom, 9 to 16 validUntil, 17 and 18 the new
            // id; both timestamps come from the root key's own conversion.
            byte[] payload = new byte[19];
            // Payload für OTK
            payload[0] = 0xFF;
            byte[] fromUtcTimeStamp = BitConverter.GetBytes(rootKey.GetUtcTimeStamp(validFrom));
            byte[] untilUtcTimeStamp = BitConverter.GetBytes(rootKey.GetUtcTimeStamp(validUntil));
            Buffer.BlockCopy(fromUtcTimeStamp, 0, payload, 1, 8);
            Buffer.BlockCopy(untilUtcTimeStamp, 0, payload, 9, 8);
            Buffer.BlockCopy(BitConverter.GetBytes(nextOtkId), 0, payload, 17, 2);

            // HMAC over the root key data, the rootId bytes, the type byte and the payload; the
            // same inputs always give the same key data.
            byte[] data = SalCypher.GenerateStandardHMAC(
                                                        rootKey.Data,
                                                        BitConverter.GetBytes(rootId),
                                                        new byte[] { OTK_DEFAULT },
                                                        payload);

            AuthenticationKey key = new OneTimeKey(
                                        new KeyInfo
                                        {
                                            Device = deviceID,
                                            DeviceSerialNo = DeviceSerialNoFromDeviceId(deviceID)
                                        },
                                        DateTime.Now, 
                                        data, 
                                        rootId, 
                                        validFrom, 
                                        validUntil, 
                                        nextOtkId);

            // The key is in the cache before the counter is saved.
            _dataCache.Keys.Add(deviceID, key);
            
            // new Maximum OTK Key
            maxKeyId.DeviceId = deviceID.ToString();
            maxKeyId.RootId = rootId;
            maxKeyId.MaxOtkId = nextOtkId;
            // Saves the raised maximum under the record's RowID, so the next call for this device
            // and root starts above this id.
            NewStorageManagerS<MaxOtkID>().Set(maxKeyId);
            
            return Task.FromResult(key);
        }


        /// <summary>
        /// Same derivation as CreateOneTimeKey, except that a DateTime.MinValue bound is written as
        /// eight fixed bytes instead of a root-key timestamp.
        /// </summary>
        public Task<AuthenticationKey> CreateUnlimitedOneTimeKey(Guid deviceID, ushort rootId, DateTime validFrom, DateTime validUntil)
        {
            byte[] id = new byte[16];
            BitConverter.GetBytes(rootId).CopyTo(id, 14);
            Guid rootID = new Guid(id);
            AuthenticationKey rootKey = KeyById(rootID, deviceID);

            MaxOtkID maxKeyId = GetMaxOtkFromKeysForDeviceAndRoot(deviceID, rootId);
            ushort nextOtkId = (ushort)maxKeyId.MaxOtkId;
            nextOtkId++;

            byte[] payload = new byte[19];
            // Payload für OTK
            payload[0] = 0xFF;

            byte[] fromUtcTimeStamp = null;
            byte[] untilUtcTimeStamp = null;

            // A validFrom of DateTime.MinValue becomes eight zero bytes.
            if (validFrom == DateTime.MinValue)
            {
                fromUtcTimeStamp = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
            }
            else
            {
                fromUtcTimeStamp = BitConverter.GetBytes(rootKey.GetUtcTimeStamp(validFrom));
            }
            // A validUntil equal to DateTime.MinValue becomes eight 0xFF bytes; any other value
            // goes through the root key's timestamp conversion.
            if (validUntil == DateTime.MinValue)
            {
                untilUtcTimeStamp = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
            }
            else
            {
                untilUtcTimeStamp = BitConverter.GetBytes(rootKey.GetUtcTimeStamp(validUntil));
            }

            Buffer.BlockCopy(fromUtcTimeStamp, 0, payload, 1, 8);
            Buffer.BlockCopy(untilUtcTimeStamp, 0, payload, 9, 8);
            Buffer.BlockCopy(BitConverter.GetBytes(nextOtkId), 0, payload, 17, 2);

            byte[] data = SalCypher.GenerateStandardHMAC(
                                                        rootKey.Data,
                                                        BitConverter.GetBytes(rootId),
                                                        new byte[] { OTK_DEFAULT },
                                                        payload);

            AuthenticationKey key = new OneTimeKey(
                                        new KeyInfo
                                        {
                                            Device = deviceID,
                                            DeviceSerialNo = DeviceSerialNoFromDeviceId(deviceID)
                                        },
                                        DateTime.Now,
                                        data,
                                        rootId,
                                        validFrom,
                                        validUntil,
                                        nextOtkId);

            _dataCache.Keys.Add(deviceID, key);

            // new Maximum OTK Key
            maxKeyId.DeviceId = deviceID.ToString();
            maxKeyId.RootId = rootId;
            maxKeyId.MaxOtkId = nextOtkId;
            NewStorageManagerS<MaxOtkID>().Set(maxKeyId);

            return Task.FromResult(key);
        }

        /// <summary>
        /// Builds a root access key the same way as a one-time key and draws its id from the same
        /// MaxOtkID counter, so one-time and root access keys of one root share one numbering. It
        /// differs in the OTK_ROOT_ACCESS type byte and returns the key directly.
        /// </summary>
        public RootAccessKey CreateRootAccessKey(Guid deviceID, ushort rootId, DateTime validFrom, DateTime validUntil)
        {
            byte[] id = new byte[16];
            BitConverter.GetBytes(rootId).CopyTo(id, 14);
            Guid rootID = new Guid(id);
            AuthenticationKey rootKey = KeyById(rootID, deviceID);

            //Get next unused OtId
            MaxOtkID maxKeyId = GetMaxOtkFromKeysForDeviceAndRoot(deviceID, rootId);
            ushort nextOtkId = (ushort)maxKeyId.MaxOtkId;
            nextOtkId++;

            byte[] payload = new byte[19];
            // Payload für OTK
            payload[0] = 0xFF;
            byte[] fromUtcTimeStamp = BitConverter.GetBytes(rootKey.GetUtcTimeStamp(validFrom));
            byte[] untilUtcTimeStamp = BitConverter.GetBytes(rootKey.GetUtcTimeStamp(validUntil));
            Buffer.BlockCopy(fromUtcTimeStamp, 0, payload, 1, 8);
            Buffer.BlockCopy(untilUtcTimeStamp, 0, payload, 9, 8);
            Buffer.BlockCopy(BitConverter.GetBytes(nextOtkId), 0, payload, 17, 2);

            byte[] data = SalCypher.GenerateStandardHMAC(
                                                        rootKey.Data,
                                                        BitConverter.GetBytes(rootId),
                                                        new byte[] { OTK_ROOT_ACCESS },
                                                        payload);

            RootAccessKey key = new RootAccessKey(
                                    new KeyInfo()
                                    {
                                        Device = deviceID,
                                        DeviceSerialNo = DeviceSerialNoFromDeviceId(deviceID)
                                    },
                                    DateTime.Now, data, rootId, validFrom, validUntil,
                                    nextOtkId);

            _dataCache.Keys.Add(deviceID, key);
            
            // new Maximum OTK Key
            maxKeyId.DeviceId = deviceID.ToString();
            maxKeyId.RootId = rootId;
            maxKeyId.MaxOtkId = nextOtkId;
            NewStorageManagerS<MaxOtkID>().Set(maxKeyId);
            
            return key;
        }

        /// <summary>
        /// Derives a user key from a root key and raises OnKeyCreated itself after adding it to the
        /// cache.
        /// </summary>
        public Task<AuthenticationKey> CreateUserKey(Guid deviceID, ushort rootId, DateTime validFrom, DateTime validUntil)
        {
            byte[] id = new byte[16];
            BitConverter.GetBytes(rootId).CopyTo(id, 14);
            Guid rootID = new Guid(id);
            AuthenticationKey rootKey = KeyById(rootID, deviceID);

            //Get next free User id
            MaxUserID maxKeyId = GetMaxUserIdFromKeysForDeviceAndRoot(deviceID, rootId);
            // User ids are one byte, one above the stored maximum for this device and root; 255
            // wraps to 0.
            byte nextUserId = (byte)maxKeyId.MaxUserId;
            nextUserId++;

            byte[] payload = new byte[17];
            // client id payload
            payload[0] = nextUserId;
            // The counter is saved here, before the key data exists, so the id is used up even if
            // a later step throws.
            maxKeyId.DeviceId = deviceID.ToString();
            maxKeyId.RootId = rootId;
            maxKeyId.MaxUserId = nextUserId;
            NewStorageManagerS<MaxUserID>().Set(maxKeyId);

            byte[] fromUtcTimeStamp = null;
            byte[] untilUtcTimeStamp = null;

            // Open bounds: a validFrom of MinValue becomes eight zero bytes, a validUntil of
            // MaxValue eight 0xFF bytes.
            if (validFrom == DateTime.MinValue)
            {
                fromUtcTimeStamp = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
            }
            else
            {
                fromUtcTimeStamp = BitConverter.GetBytes(rootKey.GetUtcTimeStamp(validFrom));
            }
            if (validUntil == DateTime.MaxValue)
            {
                untilUtcTimeStamp = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
            }
            else
            {
                untilUtcTimeStamp = BitConverter.GetBytes(rootKey.GetUtcTimeStamp(validUntil));
            }

            Buffer.BlockCopy(fromUtcTimeStamp, 0, payload, 1, 8);
            Buffer.BlockCopy(untilUtcTimeStamp, 0, payload, 9, 8);

            // No type byte goes into this HMAC, unlike the one-time and root access keys; the
            // 17-byte payload is user id, validFrom, validUntil.
            byte[] data = SalCypher.GenerateStandardHMAC(rootKey.Data,
                                                BitConverter.GetBytes(rootId),
                                                payload);

            AuthenticationKey key = new UserKey(new KeyInfo()
            {
                Device = deviceID,
                DeviceSerialNo = DeviceSerialNoFromDeviceId(deviceID)
            }, DateTime.Now, data, rootId, validFrom, validUntil, nextUserId);

            _dataCache.Keys.Add(deviceID, key);
            OnKeyCreated(this, new KeyStateChangedEventArgs(
                                    new List<AuthenticationKey> { key },
                                    deviceID));
            return Task.FromResult(key);
        }

        /// <summary>
        /// Returns false and stores nothing if either argument is null; otherwise adds the key
        /// under the device's DeviceId.
        /// </summary>
        public bool AddKeyForDevice(IDevice device, AuthenticationKey key)
        {
            if (device == null || key == null) return false;

            _dataCache.Keys.Add(device.DeviceId, key);
            return true;
        }

        /// <summary>
        /// Scans all stored user counters and keeps the last record matching device and root with a
        /// MaxUserId above zero; with none, a new record. A record without RowID gets a fresh one,
        /// so saving it adds a new row.
        /// </summary>
        private MaxUserID GetMaxUserIdFromKeysForDeviceAndRoot(Guid deviceID, ushort rootId)
        {
            var userIdKeys = NewStorageManagerS<MaxUserID>().Get();

            byte maxUserId = 0;
            MaxUserID res = new MaxUserID();
            
            foreach (var userIdKey in userIdKeys)
            {
                if(userIdKey.DeviceId == deviceID.ToString()
                   && userIdKey.RootId == rootId
                   && userIdKey.MaxUserId > maxUserId)
                    res = userIdKey;
            }
                                
            if (res.RowID == Guid.Empty)
                res.RowID = Guid.NewGuid();

            return res;
        }

        /// <summary>
        /// Returns the first stored counter for this device and root with MaxOtkId above zero, or a
        /// new record when none matches. A record without RowID gets a fresh one, so saving it adds
        /// a new row.
        /// </summary>
        private MaxOtkID GetMaxOtkFromKeysForDeviceAndRoot(Guid deviceID, ushort rootID)
        {
            var maxIdKeys = NewStorageManagerS<MaxOtkID>().Get();
            ushort maxOTKId = 0;

            MaxOtkID res = new MaxOtkID();
            
            foreach (var maxIdKey in maxIdKeys)
            {
                if(maxIdKey.DeviceId == deviceID.ToString()
                   && maxIdKey.RootId == rootID
                   && maxIdKey.MaxOtkId > maxOTKId)
                {
                    res = maxIdKey;
                    break;
                }
            }
                
            if (res.RowID == Guid.Empty)
                res.RowID = Guid.NewGuid();
                
            return res;
        }

        /// <summary>
        /// Picks the block action by key type and sends it to the device. The key is deleted from
        /// the cache only after the device confirms; a failure raises KEY_BLOCKING_FAILED and
        /// leaves it stored.
        /// </summary>
        public void BlockKey(IDevice device, AuthenticationKey key)
        {
            DeviceCommand blockKey = null;

            switch (key.Type)
            {
                case KeyType.ROOT_KEY:
                    blockKey = new DeviceCommand(DeviceAction.BLOCK_ROOT, key);
                    break;
                case KeyType.USER_KEY:
                    blockKey = new DeviceCommand(DeviceAction.BLOCK_USER, key);
                    break;
                case KeyType.ONE_TIME_KEY:
                    blockKey = new DeviceCommand(DeviceAction.BLOCK_OTK, key);
                    break;
            }

            // The command is authorized by the strongest key held for the device, not by the key
            // being blocked.
            blockKey.Key = MostPermittedKeyOfDevice(device.DeviceId);

            blockKey.OnComplete += (sender, e) =>
            {
                DeleteKeyById(key.Id, device.DeviceId);
                // The event carries blockKey.Key, which after the assignment above is the most
                // permitted key of the device.
                OnKeyBlocked(this, new KeyStateChangedEventArgs(
                                        new List<AuthenticationKey> { blockKey.Key }, 
                                        device.DeviceId));
            };

            blockKey.OnCommandFailed += (sender, e) =>
            {
                OnErrorOccured(this, new KeyChainErrorEventArgs(
                                        KeyChainError.KEY_BLOCKING_FAILED, e.Error.Message));
            };

            _deviceExplorer.SendCommand(device, blockKey);
        }

        /// <summary>
        /// Decodes the Base64 text, where Convert.FromBase64String throws FormatException on bad
        /// input, and stores the result as the device's register key. An empty device id or null
        /// text does nothing.
        /// </summary>
        public void AddRegisterKey(Guid deviceID, string registerKey)
        {
            if (deviceID == Guid.Empty || registerKey == null)
                return;

            RegisterKey registrationKey = new RegisterKey(
                new KeyInfo(){
                    Device = deviceID,
                    DeviceSerialNo = DeviceSerialNoFromDeviceId(deviceID)
                }, 
                DateTime.Now, 
                Convert.FromBase64String(registerKey));
            
            // Deleting first keeps a single key with this Id per device when it is added again.
            DeleteKeyById(registrationKey.Id, deviceID);
            _dataCache.Keys.Add(deviceID, registrationKey);
        }
        
        /// <summary>
        /// Same as AddRegisterKey, for a public registration key: Base64 decode, replace any stored
        /// key with the same Id, add.
        /// </summary>
        public void AddPublicRegistrationKey(Guid deviceID, string registrationKey)
        {
            if (deviceID == Guid.Empty || registrationKey == null)
                return;
            
            PublicRegistrationKey pubRegistrationKey = new PublicRegistrationKey(
                new KeyInfo(){
                    Device = deviceID,
                    DeviceSerialNo = DeviceSerialNoFromDeviceId(deviceID)
                },
                DateTime.Now,
                Convert.FromBase64String(registrationKey));
            DeleteKeyById(pubRegistrationKey.Id, deviceID);
            _dataCache.Keys.Add(deviceID, pubRegistrationKey);
        }
        

        /// <summary>
        /// Looks up the key stored under PublicRegistrationKey.RegistrationId; returns
        /// AuthenticationKey.Empty when there is none.
        /// </summary>
        public AuthenticationKey RegistrationKeyForDevice(Guid deviceID)
        {
            return KeyById(PublicRegistrationKey.RegistrationId, deviceID);
        }

        /// <summary>
        /// Serializes one key and uploads it, returning the access token from PutDataToServer;
        /// invalid input returns an empty string without contacting the server.
        /// </summary>
        public async Task<string> ExchangeKey(Guid deviceID, string deviceName, 
                                             AuthenticationKey key, 
                                             IConfig serverConfiguration
                                             )
        {
            var accessToken = "";

            if (deviceID == Guid.Empty || key == null || key == AuthenticationKey.Empty ||
                serverConfiguration == null)
            {
                return accessToken;
            }
            var exchangeData = await ExportKey(deviceID, deviceName, key).ConfigureAwait(false);
            return await PutDataToServer(exchangeData, serverConfiguration);
        }

        /// <summary>
        /// Uploads a JSON string to the configured host after 100 ms of discovery and returns the
        /// token at the reply's success.token path. The token is returned only if the reply handler
        /// has run by the time SendRequest completes; otherwise the result is empty.
        /// </summary>
        public async Task<string> PutDataToServer(string serializedDataString,
                                                  IConfig serverConfiguration)
        {
            if (string.IsNullOrEmpty(serializedDataString) || serverConfiguration == null)
            {
                return string.Empty;
            }

            var accessToken = string.Empty;

            // Created on first use when none was passed in, and kept for later calls.
            if (_transferManager == null)
            {
                _transferManager = new TransferManager();
            }
            _transferManager.StartDiscovery(new string[] { serverConfiguration.Host.ToString() });
            await Task.Delay(100);
            _transferManager.StopDiscovery();

            var source = new CancellationTokenSource();

            EventHandler<string> dataReceivedHandler = null;
            // Each handler removes itself on its first call, so one request leaves no handler that
            // reacts to later transfers.
            dataReceivedHandler = (sender, e) =>
            {
                _transferManager.OnDataReceived -= dataReceivedHandler;

                if (string.IsNullOrEmpty(e)) return;

                JContainer accessTokenObj = JsonConvert.DeserializeObject(e) as JContainer;
                // A reply that parses to a plain value rather than an object or array, or that
                // lacks success.token, gives an empty token.
                accessToken = accessTokenObj?.SelectToken("success.token")?.ToString() ?? string.Empty;
                source.Cancel();
            };
            _transferManager.OnDataReceived += dataReceivedHandler;
            EventHandler<ErrorEventArgs> errorHandler = null;
            errorHandler = (sender, e) =>
            {
                _transferManager.OnError -= errorHandler;
                source.Cancel();
                OnErrorOccured(this, new KeyChainErrorEventArgs(
                    KeyChainError.KEY_EXCHANGE_FAILED, e.Error.Message));
            };
            _transferManager.OnError += errorHandler;

            var request = new TransferRequest(serverConfiguration.Host, serializedDataString);

            await _transferManager.SendRequest(request);
            return accessToken;
        }

        /// <summary>
        /// Sends the access token to the host, waits for the reply, imports its keys and returns
        /// the parsed exchange. A missing token or config returns KeyChainExchange.Empty at once.
        /// An empty reply or the text null cancels the task, so awaiting callers get
        /// TaskCanceledException; transport errors fault it with KeyChainException.
        /// </summary>
        public async Task<KeyChainExchange> LoadKeyFromServer(string accessToken,
                                                              IConfig serverConfiguration)
        {
            var tcs = new TaskCompletionSource<KeyChainExchange>();

            var exchange = KeyChainExchange.Empty;

            if (string.IsNullOrEmpty(accessToken) || serverConfiguration == null)
            {
                tcs.TrySetResult(exchange);

                // The task was completed on the line above, so reading Result doesn't block.
                return tcs.Task.Result;
            }
            // Uses _transferManager as it stands; it must have been passed to the constructor or
            // created by an earlier PutDataToServer.
            _transferManager.StartDiscovery(new string[] { serverConfiguration.Host.ToString() });
            await Task.Delay(200);
            _transferManager.StopDiscovery();

            EventHandler<string> dataReceivedHandler = null;
            dataReceivedHandler += async (sender, e) =>
            {
                Log.Debug("Daten erhalten: {0}", (e?.Length ?? 0).ToString());
                _transferManager.OnDataReceived -= dataReceivedHandler;
                if (string.IsNullOrEmpty(e))
                {
                    OnErrorOccured(this, new KeyChainErrorEventArgs(
                       KeyChainError.KEY_EXCHANGE_FAILED, "Keychain Exchange is null or empty"));
                    tcs.TrySetCanceled();

                    return;
                }
                // A literal null reply, compared without regard to case, is reported as a key that
                // has already been downloaded.
                if (e.ToLower() == "null")
                {
                    OnErrorOccured(this, new KeyChainErrorEventArgs(
                        KeyChainError.KEY_EXCHANGE_FAILED, "Key has been downloaded"));
                    tcs.TrySetCanceled();

                    return;
                }

                try
                {
                    // Keys are imported before the task completes, so they are in the cache when
                    // the await returns; the JSON is then parsed a second time for the return
                    // value.
                    await ImportKeys(e);

                    _transferManager.OnDataReceived -= dataReceivedHandler;
                    exchange = JsonConvert.DeserializeObject<KeyChainExchange>(e);
                    tcs.TrySetResult(exchange);
                }
                catch (Exception ex)
                {
                    OnErrorOccured(this, new KeyChainErrorEventArgs(
                        KeyChainError.KEY_EXCHANGE_FAILED, ex.Message));
                    tcs.TrySetException(ex);
                }
            };
            _transferManager.OnDataReceived += dataReceivedHandler;
            EventHandler<ErrorEventArgs> errorHandler = null;
            errorHandler = (sender, e) =>
            {
                _transferManager.OnError -= errorHandler;
                OnErrorOccured(this, new KeyChainErrorEventArgs(
                    KeyChainError.KEY_EXCHANGE_FAILED, e.Error.Message));
                tcs.TrySetException(new KeyChainException(
                    KeyChainError.KEY_EXCHANGE_FAILED, e.Error.Message));
            };
            _transferManager.OnError += errorHandler;

            var request = new TransferRequest(serverConfiguration.Host,
                                              accessToken
                                              );
            await _transferManager.SendRequest(request);
            
            // Completes only when one of the handlers above settles the task.
            return await tcs.Task;
        }

        /// <summary>
        /// Creates a root access key from the device's root key, bundles it with the registration
        /// key and uploads both, returning the access token. Each missing piece raises
        /// KEY_CREATION_FAILED and returns an empty string. The new root access key is already in
        /// the cache when the registration key check runs.
        /// </summary>
        public async Task<string> ExchangeRootAccessKey(Guid deviceID, string deviceName,
                                                        IConfig serverConfiguration,
                                                        DateTime validFrom, DateTime validUntil
                                                        )
        {
            if (deviceID == Guid.Empty || serverConfiguration == null)
            {
                return string.Empty;
            }

            AuthenticationKey rootKey = MostPermittedKeyOfDevice(deviceID);

            // The strongest key of the device must be a RootKey, since the access key is derived
            // from its data and RootID.
            if (!(rootKey is RootKey))
            {
                OnErrorOccured(this, new KeyChainErrorEventArgs(
                    KeyChainError.KEY_CREATION_FAILED, "RootKey not existing"));
                return string.Empty;
            }

            RootAccessKey rootAccessKey = CreateRootAccessKey(deviceID, rootKey.RootID, 
                                                              validFrom, validUntil
                                                              );

            if (rootAccessKey == null || rootKey == AuthenticationKey.Empty)
            {
                OnErrorOccured(this, new KeyChainErrorEventArgs(
                    KeyChainError.KEY_CREATION_FAILED, "Creating RootAccess Key failed"));
                return string.Empty;
            }

            AuthenticationKey registrationKey = RegistrationKeyForDevice(deviceID);
            if (registrationKey == null || 
                registrationKey == AuthenticationKey.Empty)
            {
                OnErrorOccured(this, new KeyChainErrorEventArgs(
                    KeyChainError.KEY_CREATION_FAILED, "Register Key not in Keychain"));
                return string.Empty; 
            }

            // ExportKeysForDevice attaches the id counters of any RootKey in the list, so the
            // receiver can keep numbering above them.
            var serializedContent = await ExportKeysForDevice(deviceID, deviceName, 
                                                             new AuthenticationKey[] 
                                                             { rootAccessKey, registrationKey });

            return await PutDataToServer(serializedContent, serverConfiguration
                                             );
        }

        /// <summary>
        /// Parses on a thread-pool thread; empty input or JSON that parses to null is ignored,
        /// while malformed JSON faults the returned task.
        /// </summary>
        public async Task ImportKeys(string serializedKeys)
        {
            await Task.Run(() => 
            {
                if (string.IsNullOrEmpty(serializedKeys))
                    return;

                var keyExchange = JsonConvert.DeserializeObject<KeyChainExchange>(serializedKeys);

                if (keyExchange == null)
                    return;

                ImportKeys(keyExchange);
            });
        }

        /// <summary>
        /// Adds every key of every device in the exchange. Register keys replace any stored key
        /// with the same Id. Root keys first restore their exported counters, so ids created
        /// afterwards continue above them.
        /// </summary>
        public void ImportKeys(KeyChainExchange keyChainExchange)
        {
            foreach (var device in keyChainExchange.Devices)
            {
                foreach (var key in device.Keys)
                {
                    var keyInfo = new KeyInfo()
                    {
                        Device = device.DeviceId,
                        DeviceSerialNo = device.SerialNumber.DeviceSerialNo
                    };

                    var newKey = AuthenticationKey
                                        .CreateKeyFromSerialization(keyInfo, key);
                    if (newKey is RegisterKey)
                    {
                        DeleteKeyById(newKey.Id, device.DeviceId);
                    }

                    var rootKey = newKey as RootKey;

                    if (rootKey != null)
                    {
                        RestoreMaxIds(device.DeviceId, rootKey, key);
                    }
                    _dataCache.Keys.Add(device.DeviceId, newKey);
                }
            }
        }

        /// <summary>
        /// Returns the Device of the first cached key with a matching serial string, or Guid.Empty
        /// when none matches.
        /// </summary>
        private Guid DeviceIdForSerialNo(string deviceSerialNo)
        {
            Guid deviceId = Guid.Empty;

            foreach (var key in _dataCache.Keys.Keys)
            {
                if (deviceSerialNo == key.KeyInfo.DeviceSerialNo)
                {
                    return key.KeyInfo.Device;
                }
            }

            return deviceId;
        }

        public async Task<string> ExportKeyChain()
        {
            return await Task.Run(() => 
            {
                return "";
            });
        }

        /// <summary>
        /// Wraps one key in a KeyChainExchange holding a single device entry and serializes it on a
        /// thread-pool thread; invalid input gives an empty string. No id counters are attached
        /// here, unlike in ExportKeysForDevice.
        /// </summary>
        public async Task<string> ExportKey(Guid deviceID, string deviceName,
                                             AuthenticationKey key
                                             )
        {
            if (deviceID == Guid.Empty || key == null || key == AuthenticationKey.Empty)
            {
                return "";
            }

            return await Task.Run(() =>
                {
                    var keyExchange = key.ExportKey();

                    var deviceExchange = new DeviceExchange(deviceID,
                                            DeviceSerialNoFromDeviceId(deviceID),
                                            ProductClassFromDeviceID(deviceID),
                                            ProductIDFromDeviceID(deviceID),
                                            SerialNoFromDeviceID(deviceID)
                                            );
                    deviceExchange.AddKey(keyExchange);

                    var exchange = new KeyChainExchange();
                    exchange.AddDeviceExchange(deviceExchange);

                    return JsonConvert.SerializeObject(exchange);
                }
                );

        }

        /// <summary>
        /// Exports the keys in order under one device entry; only RootKey entries get counters
        /// attached. An empty device id or no keys gives an empty string.
        /// </summary>
        public async Task<string> ExportKeysForDevice(Guid deviceID, string deviceName, 
                                                      params AuthenticationKey[] keys)
        {
            if (deviceID == Guid.Empty || keys == null || keys.Length == 0)
                return string.Empty;

            return await Task.Run(() => 
            {
                var keyExchangeList = new List<KeyExchange>();

                foreach (var key in keys)
                {
                    KeyExchange keyExchange = key.ExportKey();

                    var rootKey = key as RootKey;
                    if (rootKey != null)
                    {
                        SubjoinMaxIds(deviceID, rootKey, keyExchange);
                    }
                    keyExchangeList.Add(keyExchange);
                }   

                var deviceExchange = ExportDevice(deviceID);
                deviceExchange.Keys = keyExchangeList;

                var exchange = new KeyChainExchange();
                exchange.AddDeviceExchange(deviceExchange);
                return JsonConvert.SerializeObject(exchange);
            });
        }

        /// <summary>
        /// Builds the device entry from the parts packed in the id: serial string, product class
        /// from byte 8, product id from byte 9 and the 64-bit number in bytes 0 to 7.
        /// </summary>
        public DeviceExchange ExportDevice(Guid deviceID)
        {
            return new DeviceExchange(deviceID, DeviceSerialNoFromDeviceId(deviceID),
                                ProductClassFromDeviceID(deviceID),
                                ProductIDFromDeviceID(deviceID),
                                SerialNoFromDeviceID(deviceID)
                                );
        }

        public void DeleteKeyById(Guid Id, Guid deviceID)
        {
            _dataCache.Keys.RemoveKey(Id, deviceID);
        }


        /// <summary>
        /// Stores the token as UTF-8 bytes in an AccessCodeKey for the device;
        /// Encoding.UTF8.GetBytes throws ArgumentNullException for a null token.
        /// </summary>
        public void AddAccessCode(string accessToken, Guid deviceID)
        {
            var accessCode = new AccessCodeKey(new KeyInfo
            {
                Device = deviceID,
                DeviceSerialNo = DeviceSerialNoFromDeviceId(deviceID)
            }, System.Text.Encoding.UTF8.GetBytes(accessToken));
            _dataCache.Keys.Add(deviceID, accessCode);
        }
        
        /// <summary>
        /// On a thread-pool thread, passes the serial number reported by the device's Bluetooth
        /// service and the device's InternalId to the cache and returns the count it reports; a
        /// null device gives 0.
        /// </summary>
        public async Task<int> UpdateKeysForDeviceWithDeviceId(IDevice device)
        {
            if (device == null) return 0;

            return await Task.Run(() => 
            {
                return _dataCache.Keys.UpdateKeysWithDeviceId(device.BluetoothService.ServiceState.Data.SerialNumber.DeviceSerialNo, device.InternalId);
            }).ConfigureAwait(false);
        }

        internal byte ProductClassFromDeviceID(Guid deviceID)
        {
            return deviceID.ToByteArray()[8];
        }
        
        internal byte ProductIDFromDeviceID(Guid deviceID)
        {
            return deviceID.ToByteArray()[9];
        }
        
        /// <summary>
        /// Reads bytes 0 to 7 of Guid.ToByteArray with BitConverter, little-endian on usual
        /// platforms.
        /// </summary>
        internal UInt64 SerialNoFromDeviceID(Guid deviceID)
        {
            return BitConverter.ToUInt64(deviceID.ToByteArray(), 0);
        }

        /// <summary>
        /// Collects the ids of the removed keys. For each root key among them it deletes that
        /// root's OTK and user counters and every other key of the device with the same RootID,
        /// then raises OnKeyRemoved once with all ids. With the counters gone, a root with the same
        /// id starts numbering at 1 again.
        /// </summary>
        private void Keys_OnKeyRemoved(object sender, KeyStateChangedEventArgs e)
        {

            HashSet<Guid> keyIds = new HashSet<Guid>();

            // All is used only to visit every key; the lambda always returns true.
            e.Keys.All((arg) => 
            {
                keyIds.Add(arg.Id);
                return true; 
            });

            foreach (AuthenticationKey key in e.Keys)
            {
                if(key.Type == KeyType.ROOT_KEY)
                {
                    var maxOTKId = NewStorageManagerS<MaxOtkID>();
                    foreach(var maxOTK in maxOTKId.Get())
                    {
                        if(maxOTK.DeviceId == e.DeviceID.ToString()
                            && maxOTK.RootId == key.RootID)
                        {
                            var temp = maxOTK;
                            // Remove takes its argument by ref, and a foreach variable can't be
                            // passed by ref, so it is copied first.
                            maxOTKId.Remove(ref temp);
                        }
                    }

                    var maxUserId = NewStorageManagerS<MaxUserID>();
                    foreach (var maxUser in maxUserId.Get())
                    {
                        if(maxUser.DeviceId == e.DeviceID.ToString()
                            && maxUser.RootId == key.RootID)
                        {
                            var temp = maxUser;
                            maxUserId.Remove(ref temp);
                        }
                    }

                    foreach (var id in RemoveKeysForRootKeyAndDevice(e.DeviceID, key as RootKey))
                    {
                        keyIds.Add(id);
                    }
                }
            }

            OnKeyRemoved(e.DeviceID, keyIds);
        }

        /// <summary>
        /// Enumerable.All stops at the first false, so a failed delete ends the pass and later keys
        /// of that root stay in place. Keys of other roots return true and are passed over.
        /// </summary>
        private List<Guid> RemoveKeysForRootKeyAndDevice(Guid deviceID, RootKey key)
        {
            var keys = KeysByDeviceID(deviceID);

            var removed = new List<Guid>();
            keys.All((arg) => 
            {
                
                if (arg.RootID == key.RootID)
                {
                    var isSucessful = _dataCache.Keys.DeleteKeyWithOutCallback(arg.Id, deviceID);
                    if (isSucessful)
                    {
                        removed.Add(arg.Id);
                    }
                    return isSucessful;
                }
                return true;
            });

            return removed;

        }

        /// <summary>
        /// Copies this root's stored counters into the exchange; zero counters are left off, so
        /// those fields stay unset.
        /// </summary>
        private void SubjoinMaxIds(Guid deviceID, RootKey key, 
                                   KeyExchange exchange
                                   )
        {
            var maxOtksID = GetMaxOtkFromKeysForDeviceAndRoot(deviceID, key.RootID);
            if (maxOtksID.MaxOtkId > 0)
            {
                exchange.MaxOtkId = maxOtksID.MaxOtkId;
            }

            var maxUserId = GetMaxUserIdFromKeysForDeviceAndRoot(deviceID, key.RootID);
            if (maxUserId.MaxUserId > 0)
            {
                exchange.MaxUserId = maxUserId.MaxUserId;
            }
        }
        /// <summary>
        /// Overwrites the local counters of this root with the exported values, reusing an existing
        /// row when the lookup finds one; an unset value leaves that local counter as it was.
        /// </summary>
        private void RestoreMaxIds(Guid deviceID, RootKey key,
                                   KeyExchange exchange
                                   )
        {


            if (exchange.MaxOtkId.HasValue)
            {
                var maxOtksID = GetMaxOtkFromKeysForDeviceAndRoot(deviceID, key.RootID);
                maxOtksID.DeviceId = deviceID.ToString();
                maxOtksID.RootId = key.RootID;
                maxOtksID.MaxOtkId = exchange.MaxOtkId.Value;

                NewStorageManagerS<MaxOtkID>().Set(maxOtksID);
            }

            if (exchange.MaxUserId.HasValue)
            {
                var maxUserId = GetMaxUserIdFromKeysForDeviceAndRoot(deviceID, key.RootID);
                maxUserId.DeviceId = deviceID.ToString();
                maxUserId.RootId = key.RootID;
                maxUserId.MaxUserId = exchange.MaxUserId.Value;

                NewStorageManagerS<MaxUserID>().Set(maxUserId);
            }

        }

        /// <summary>
        /// Returns a new manager on each call, backed by the database with the cache's storage
        /// options when the cache uses a database, and by cached storage otherwise.
        /// </summary>
        internal DynamicStorageManager<T> NewStorageManagerS<T>() where T : class, IStorageObject, new()
        {
            if(_dataCache.Storage.StorageType == StorageType.Database)
            {
                return new DynamicStorageManager<T>(new DynamicStorageSettings(DynamicStorageType.Database), _dataCache.Storage.StorageOptions);
            }
            else
            {
                return new DynamicStorageManager<T>(new DynamicStorageSettings(DynamicStorageType.Cached), "");
            }
        }

    }
}
