/*
 * Keeps an in-memory list of authentication keys in step with a "KEY" storage table, and makes
 * sure a "DEV" table also exists. The constructor creates or widens both tables, gives key rows a
 * RowID where it is missing, and loads every key row into Keys. Add, the per-key PropertyChanged
 * handler and the delete methods then write each change to storage as it happens. Query methods
 * filter Keys by device and rank the results with KeyInfo.SortByKeyPermission, using one fixed
 * timestamp. The _tableDict cache is filled while loading and adding, and deleting relies on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PAL.StorageInterface.Interfaces;
using SAL.BlueConnect.API.Keys;
using UTIL.Logging;

namespace SAL.BlueConnect.Cache
{
    /// <summary>
    /// Not thread-safe: Keys and _tableDict are plain collections that are read and written without
    /// locking.
    /// </summary>
    internal class AuthenticationKeyList
    {
        private const string DEVICE_TABLE_NAME = "DEV";
        private const string KEY_TABLE_NAME = "KEY";
        /// <summary>
        /// Set once in the constructor before InitStorage runs, because every other method reads
        /// it.
        /// </summary>
        private readonly Storage _storage;
        /// <summary>
        /// Caches StorageTable objects by name; it is filled by FillClasses from loaded records and
        /// by Add on its first lookup.
        /// </summary>
        private Dictionary<string, StorageTable> _tableDict;

        /// <summary>
        /// Starts with an empty handler, so Add can raise the event without checking for null.
        /// </summary>
        public event EventHandler<KeyStateChangedEventArgs> OnKeyCreated = (a, b) => { }
        ;

        public event EventHandler<KeyStateChangedEventArgs> OnKeyRemoved = (a, b) => { }
        ;

        /// <summary>
        /// Public and mutable, so callers can change it without any storage write; only Add and the
        /// delete methods keep it and the KEY table in step.
        /// </summary>
        public List<AuthenticationKey> Keys = new List<AuthenticationKey>();

        public AuthenticationKeyList(Storage storage)
        {
            _storage = storage;
            InitStorage();
        }

        /// <summary>
        /// Uses ToList, so the result is a new list, possibly empty, that callers can sort without
        /// reordering Keys.
        /// </summary>
        public List<AuthenticationKey> KeysByDevice(Guid deviceId)
        {
            return Keys.Where(key => key.KeyInfo.Device == deviceId).ToList();
        }

        /// <summary>
        /// Returns null when no key matches, unlike MostPermittedKeyOfDevice, which returns
        /// AuthenticationKey.Empty.
        /// </summary>
        public AuthenticationKey KeyForDevice(Guid deviceId, Guid keyId)
        {
            return Keys.Where(key => key.KeyInfo.Device == deviceId && key.Id == keyId).FirstOrDefault();
        }

        /// <summary>
        /// Falls back to the highest-ranked key even when no key is valid. For example, if the
        /// device's only key has expired, that key is still returned.
        /// </summary>
        public AuthenticationKey MostPermittedKeyOfDevice(Guid deviceId)
        {
            List<AuthenticationKey> list = KeysByDevice(deviceId);
            if (list == null || list.Count == 0)
            {
                return AuthenticationKey.Empty;
            }

            // Each comparison and each IsValid check uses this one instant, so the ordering and
            // the validity filter cannot disagree when the clock ticks in the middle.
            DateTime now = DateTime.Now;
            list.Sort((x, y) => KeyInfo.SortByKeyPermission(x, y, now));

            // Find walks the sorted list, so the first valid key is the highest-ranked valid one.
            AuthenticationKey result = list.Find(key => key.IsValid(now));
            if (result == null)
            {
                result = list.First();
            }

            return result;
        }

        /// <summary>
        /// Returns only keys that are valid now, in ranked order; the result is empty when none
        /// qualify.
        /// </summary>
        public IList<AuthenticationKey> MostPermittedKeysOfDevice(Guid deviceId)
        {
            List<AuthenticationKey> list = KeysByDevice(deviceId);
            if (list == null || list.Count == 0)
            {
                return new List<AuthenticationKey>();
            }

            DateTime now = DateTime.Now;
            list.Sort((x, y) => KeyInfo.SortByKeyPermission(x, y, now));

            return list.FindAll(key => key.IsValid(now));
        }

        public List<AuthenticationKey> SortedList(Guid deviceId)
        {
            List<AuthenticationKey> list = KeysByDevice(deviceId);
            if (list == null || list.Count == 0)
            {
                // KeysByDevice always returns a list, so an empty device gives an empty list here,
                // not null.
                return list;
            }

            DateTime now = DateTime.Now;
            list.Sort((x, y) => KeyInfo.SortByKeyPermission(x, y, now));

            return list;
        }

        /// <summary>
        /// The order here is: add to Keys, write the row, subscribe to changes, then raise
        /// OnKeyCreated with the given deviceId.
        /// </summary>
        public void Add(Guid deviceId, AuthenticationKey key)
        {
            // The serial number is derived from deviceId itself and not taken from key.KeyInfo, so
            // it matches what GetDeviceSerialNo gives for that Guid.
            string serialNo = GetDeviceSerialNo(deviceId);

            Keys.Add(key);
            StorageTable table = null;
            // On the first Add before any key row has been loaded, the table is found by name and
            // cached for later calls.
            if (_tableDict.ContainsKey(KEY_TABLE_NAME))
            {
                table = _tableDict[KEY_TABLE_NAME];
            }
            else
            {
                // First throws if the storage has no "KEY" table; InitStorage creates that table
                // in the constructor.
                table = _storage.GetTables().First(X => X.Name == KEY_TABLE_NAME);
                _tableDict[KEY_TABLE_NAME] = table;
            }

            StorageRecord record = _storage.CreateRecord(table);
            // Each new row gets a fresh Guid row id, so two Adds of the same key id produce two
            // separate rows.
            record.Set(Storage.RowIdColumn, Guid.NewGuid());
            record.Set("DeviceID", deviceId.ToString());
            record.Set("KeyID", key.Id.ToString());
            record.Set("KeyType", (int)key.Type);
            record.Set("DeviceSerialNo", serialNo);
            record.Set("RootID", (int)key.RootID);
            record.Set("KeyState", (int)key.State);
            // Only user, one-time and root-access keys carry UserID and validity columns. Times
            // are written as UTC round-trip "O" strings.
            switch (key.Type)
            {
                case KeyType.USER_KEY:
                    record.Set("UserID", (int)(key as UserKey).UserID);
                    record.Set("ValidFrom", (key as UserKey).ValidFrom.ToUniversalTime().ToString("O"));
                    record.Set("ValidUntil", (key as UserKey).ValidUntil.ToUniversalTime().ToString("O"));
                    break;
                case KeyType.ONE_TIME_KEY:
                    record.Set("UserID", (int)(key as OneTimeKey).UserID);
                    record.Set("ValidFrom", (key as OneTimeKey).ValidFrom.ToUniversalTime().ToString("O"));
                    record.Set("ValidUntil", (key as OneTimeKey).ValidUntil.ToUniversalTime().ToString("O"));
                    break;
                case KeyType.ROOT_ACCESS_KEY:
                    record.Set("UserID", (int)(key as RootAccessKey).UserID);
                    record.Set("ValidFrom", (key as RootAccessKey).ValidFrom.ToUniversalTime().ToString("O"));
                    record.Set("ValidUntil", (key as RootAccessKey).ValidUntil.ToUniversalTime().ToString("O"));
                    break;
                // Root, register, access-code and public-registration keys leave UserID, ValidFrom
                // and ValidUntil unset.
                case KeyType.ROOT_KEY:
                default:
                    break;
            }
            record.Set("FirstCreate", key.Created.ToUniversalTime().ToString("O"));
            record.Set("LastChange", DateTime.Now.ToUniversalTime().ToString("O"));
            record.Set("KeyData", key.Data);

            // The new record is passed as both arguments, whereas UpdateKey passes a separate
            // record holding only DeviceID and KeyID as the first one.
            _storage.UpdateRecord(record, record);

            // From here on, any property change on the key rewrites its row through
            // Key_PropertyChanged.
            key.PropertyChanged += Key_PropertyChanged;

            OnKeyCreated(this, new KeyStateChangedEventArgs(new List<AuthenticationKey> { key }, deviceId));
        }

        /// <summary>
        /// Uses the device stored in the key's own KeyInfo, not a device passed by the caller.
        /// </summary>
        private void Key_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            AuthenticationKey key = sender as AuthenticationKey;
            UpdateKey(key.KeyInfo.Device, key);
        }

        /// <summary>
        /// Builds two records: the first holds only DeviceID and KeyID, the same pair the delete
        /// uses, and the second holds every column. Both go to UpdateRecord.
        /// </summary>
        private void UpdateKey(Guid deviceId, AuthenticationKey key)
        {
            StorageRecord filter = _storage.CreateRecord(_storage.GetTable(KEY_TABLE_NAME));
            StorageRecord record = _storage.CreateRecord(_storage.GetTable(KEY_TABLE_NAME));
            filter.Set("DeviceID", deviceId.ToString());
            filter.Set("KeyID", key.Id.ToString());
            record.Set("DeviceID", deviceId.ToString());
            record.Set("KeyID", key.Id.ToString());
            record.Set("KeyType", (int)key.Type);
            // Unlike Add, the serial number here comes from key.KeyInfo rather than being derived
            // from the device id.
            record.Set("DeviceSerialNo", key.KeyInfo.DeviceSerialNo);
            record.Set("RootID", (int)key.RootID);
            record.Set("KeyState", (int)key.State);
            switch (key.Type)
            {
                case KeyType.USER_KEY:
                    record.Set("UserID", (int)(key as UserKey).UserID);
                    record.Set("ValidFrom", (key as UserKey).ValidFrom.ToUniversalTime().ToString("O"));
                    record.Set("ValidUntil", (key as UserKey).ValidUntil.ToUniversalTime().ToString("O"));
                    break;
                case KeyType.ONE_TIME_KEY:
                    record.Set("UserID", (int)(key as OneTimeKey).UserID);
                    record.Set("ValidFrom", (key as OneTimeKey).ValidFrom.ToUniversalTime().ToString("O"));
                    record.Set("ValidUntil", (key as OneTimeKey).ValidUntil.ToUniversalTime().ToString("O"));
                    break;
                case KeyType.ROOT_ACCESS_KEY:
                    record.Set("UserID", (int)(key as RootAccessKey).UserID);
                    record.Set("ValidFrom", (key as RootAccessKey).ValidFrom.ToUniversalTime().ToString("O"));
                    record.Set("ValidUntil", (key as RootAccessKey).ValidUntil.ToUniversalTime().ToString("O"));
                    break;
                case KeyType.ROOT_KEY:
                default:
                    break;
            }
            // LastChange is stamped with the current UTC time on every rewrite, while FirstCreate
            // keeps the key's creation time.
            record.Set("FirstCreate", key.Created.ToUniversalTime().ToString("O"));
            record.Set("LastChange", DateTime.Now.ToUniversalTime().ToString("O"));
            record.Set("KeyData", key.Data);

            _storage.UpdateRecord(filter, record);
        }

        /// <summary>
        /// Looks up the key before deleting it, because DeleteKeyWithOutCallback removes it from
        /// Keys and the event still needs the object.
        /// </summary>
        public void RemoveKey(Guid id, Guid deviceID)
        {
            AuthenticationKey key = Keys.Where(k => k != null && k.Id == id && k.KeyInfo.Device == deviceID).FirstOrDefault();
            // When there is no matching key, or DeleteRecord returns false, no OnKeyRemoved event
            // is raised. On a false DeleteRecord, the key has already left Keys and lost its
            // handler.
            if (!DeleteKeyWithOutCallback(id, deviceID))
            {
                return;
            }

            OnKeyRemoved(this, new KeyStateChangedEventArgs(new List<AuthenticationKey> { key }, key.KeyInfo.Device));
        }

        /// <summary>
        /// Returns false at once when the id and device pair is not in Keys. Otherwise it returns
        /// the result of the storage delete.
        /// </summary>
        public bool DeleteKeyWithOutCallback(Guid id, Guid deviceID)
        {
            AuthenticationKey key = Keys.Where(k => k != null && k.Id == id && k.KeyInfo.Device == deviceID).FirstOrDefault();
            if (key == null)
            {
                return false;
            }

            Keys.Remove(key);
            // Unsubscribing keeps later property changes on the removed object from writing its
            // row back into storage.
            key.PropertyChanged -= Key_PropertyChanged;

            // The indexer needs the "KEY" entry in _tableDict. Any key in Keys was added by
            // FillClasses or Add, and both store that entry.
            StorageRecord record = _storage.CreateRecord(_tableDict[KEY_TABLE_NAME]);
            record.Set("DeviceID", deviceID.ToString());
            record.Set("KeyID", id.ToString());
            return _storage.DeleteRecord(record);
        }

        /// <summary>
        /// Matches on Id alone, across all devices, and returns the first key found in list order.
        /// AuthenticationKey.Empty means no match.
        /// </summary>
        public AuthenticationKey KeyInfoForKey(AuthenticationKey key)
        {
            foreach (AuthenticationKey existKey in Keys)
            {
                if (existKey.Id == key.Id)
                {
                    return existKey;
                }
            }

            return AuthenticationKey.Empty;
        }

        /// <summary>
        /// Only USER_KEY entries count. For example, user keys with UserID 3 and 7 under root 5
        /// give 7, and no matching key gives 0.
        /// </summary>
        public byte GetMaxUserIDForRootId(ushort rootId, Guid deviceID)
        {
            byte maxId = 0;
            foreach (AuthenticationKey key in Keys)
            {
                if (key.KeyInfo.Device == deviceID && key.Type == KeyType.USER_KEY)
                {
                    if ((key as UserKey).RootID == rootId && (key as UserKey).UserID > maxId)
                    {
                        maxId = (key as UserKey).UserID;
                    }
                }
            }

            return maxId;
        }

        /// <summary>
        /// Gives rows that carry the serial number but an empty DeviceID the real device Guid, then
        /// rebuilds Keys from storage. Returns how many rows were changed.
        /// </summary>
        public int UpdateKeysWithDeviceId(string deviceSerialNo, Guid deviceId)
        {
            StorageRecord[] keys = _storage.GetRecord(KEY_TABLE_NAME, null);
            int updatedKeys = 0;
            Log.Debug("Storage: " + _storage?.ToString());
            foreach (StorageRecord key in keys)
            {
                // Guid.Parse throws if a row's DeviceID is not a Guid string, and that ends the
                // whole update.
                if (key.GetString("DeviceSerialNo") == deviceSerialNo && Guid.Parse(key.Get<string>("DeviceID")) == Guid.Empty)
                {
                    // A copy of the stored row is changed and written against the original, so
                    // every other column keeps its value.
                    StorageRecord record = _storage.CopyVirtualRecord(key);
                    record.Set("DeviceID", deviceId.ToString());
                    _storage.UpdateRecord(key, record);
                    updatedKeys++;
                }
            }
            // Old key objects are unsubscribed before the list is cleared, so changes to them
            // cannot rewrite rows after the reload.
            foreach (AuthenticationKey oldKey in Keys)
            {
                oldKey.PropertyChanged -= Key_PropertyChanged;
            }
            Keys.Clear();
            // Reloads every row, so Keys now holds new objects. References that callers kept from
            // before are no longer in the list.
            FillClasses();
            return updatedKeys;
        }

        /// <summary>
        /// Reads the first eight bytes of the Guid as an unsigned 64-bit integer in machine byte
        /// order and prints it in decimal. For example, bytes 01 00 00 00 00 00 00 00 on a
        /// little-endian machine give "1".
        /// </summary>
        private string GetDeviceSerialNo(Guid deviceID)
        {
            byte[] serialNoByte = deviceID.ToByteArray();
            ulong serialNoLong = BitConverter.ToUInt64(serialNoByte, 0);
            return serialNoLong.ToString();
        }

        /// <summary>
        /// Runs once at start-up, before the keys are loaded.
        /// </summary>
        private void UpdateRowsWithRowIdIfNecessary()
        {
            StorageRecord[] keys = _storage.GetRecord(KEY_TABLE_NAME, null);
            int updatedKeys = 0;
            Log.Debug("Storage: " + _storage?.ToString());
            foreach (StorageRecord key in keys)
            {
                string rowId = null;
                // If the RowID column is not a string, rowId stays null, so the row is treated as
                // lacking an id and gets a new one.
                if (key.GetType(Storage.RowIdColumn) == typeof(string))
                {
                    rowId = key.GetString(Storage.RowIdColumn);
                }

                // An id that is empty or not a Guid string is replaced with a fresh Guid string.
                if (string.IsNullOrEmpty(rowId) || !Guid.TryParse(rowId, out Guid id))
                {
                    StorageRecord record = _storage.CopyVirtualRecord(key);
                    record.Set("RowID", Guid.NewGuid().ToString());
                    _storage.UpdateRecord(key, record);
                    updatedKeys++;
                }
            }
            // Runs on every start-up, whether or not any row was changed.
            _storage.CreateIndex("KeyDataIndex", KEY_TABLE_NAME, new List<string> { "KeyData", "KeyID", "DeviceID" });
        }

        /// <summary>
        /// Must run after _storage is set. The order is: tables, then cache, then RowID repair,
        /// then loading.
        /// </summary>
        private void InitStorage()
        {
            // A missing table is created with the full column set. An existing one is widened only
            // if at least one expected column is absent.
            if (!_storage.HasTable(DEVICE_TABLE_NAME))
            {
                _storage.CreateTable(DEVICE_TABLE_NAME, DevTableFields(), null);
            }
            else
            {
                //check if all columns are available
                StorageTable table = _storage.GetTable(DEVICE_TABLE_NAME);
                bool allColimnsAvailable = true;
                // Stops at the first missing column. UpdateTable then gets the complete field
                // list, not only the missing names.
                foreach (KeyValuePair<string, Type> keyValue in DevTableFields())
                {
                    if (!table.HasKey(keyValue.Key))
                    {
                        allColimnsAvailable = false;
                        break;
                    }
                }

                if (!allColimnsAvailable)
                {
                    //Update Table
                    _storage.UpdateTable(DEVICE_TABLE_NAME, DevTableFields(), null);
                }
            }
            if (!_storage.HasTable(KEY_TABLE_NAME))
            {
                _storage.CreateTable(KEY_TABLE_NAME, KeyTableFields(), null);
            }
            else
            {
                //check if all columns are available
                StorageTable table = _storage.GetTable(KEY_TABLE_NAME);
                bool allColimnsAvailable = true;
                foreach (KeyValuePair<string, Type> keyValue in KeyTableFields())
                {
                    if (!table.HasKey(keyValue.Key))
                    {
                        allColimnsAvailable = false;
                        break;
                    }
                }

                if (!allColimnsAvailable)
                {
                    //Update Table
                    _storage.UpdateTable(KEY_TABLE_NAME, KeyTableFields(), null);
                }
            }
            // Created here, before FillClasses, because FillClasses writes into it.
            _tableDict = new Dictionary<string, StorageTable>();
            UpdateRowsWithRowIdIfNecessary();
            FillClasses();
        }

        private IDictionary<string, Type> DevTableFields()
        {
            return new Dictionary<string, Type>
            {
                {
                    "DeviceID",
                    typeof(string)
                },
                {
                    "Name",
                    typeof(string)
                }
            };
        }

        /// <summary>
        /// Timestamp columns are declared as DateTime, while Add and UpdateKey write them as "O"
        /// strings, and FillClasses reads them back with GetDateTime.
        /// </summary>
        private IDictionary<string, Type> KeyTableFields()
        {
            return new Dictionary<string, Type>
            {
                {
                    "KeyID",
                    typeof(string)
                },
                {
                    "DeviceID",
                    typeof(string)
                },
                {
                    "KeyType",
                    typeof(int)
                },
                {
                    "KeyData",
                    typeof(byte[])
                },
                {
                    "RootID",
                    typeof(int)
                },
                {
                    "FirstCreate",
                    typeof(DateTime)
                },
                {
                    "LastChange",
                    typeof(DateTime)
                },
                {
                    "UserID",
                    typeof(int)
                },
                {
                    "ValidFrom",
                    typeof(DateTime)
                },
                {
                    "ValidUntil",
                    typeof(DateTime)
                },
                {
                    "DeviceSerialNo",
                    typeof(string)
                },
                {
                    "KeyState",
                    typeof(int)
                },
                {
                    "RowID",
                    typeof(Guid)
                }
            };
        }

        /// <summary>
        /// Appends to Keys rather than replacing it, so callers clear Keys before calling it again,
        /// as UpdateKeysWithDeviceId does.
        /// </summary>
        private void FillClasses()
        {
            StorageRecord[] keys = _storage.GetRecord(KEY_TABLE_NAME, null);
            // A null result leaves Keys unchanged and _tableDict without the "KEY" entry; Add then
            // looks the table up itself.
            if (keys == null)
                return;

            foreach (StorageRecord record in keys)
            {
                DateTime firstCreate = record.GetDateTime("FirstCreate");

                AuthenticationKey key = null;
                KeyInfo info = new KeyInfo
                {
                    Device = Guid.Parse(record.GetString("DeviceID")),
                    DeviceSerialNo = record.GetString("DeviceSerialNo")
                };
                // The stored int is cast straight to KeyState, so an int with no named KeyState
                // member still loads.
                KeyState state = (KeyState)record.GetInt("KeyState");
                // Each case builds a different key class. Only user, one-time and root-access keys
                // read ValidFrom and ValidUntil.
                switch (record.GetInt("KeyType"))
                {
                    case (int)KeyType.ROOT_KEY:
                        key = new RootKey(info, Guid.Parse(record.GetString("KeyID")), firstCreate, record.GetByteArray("KeyData"), state);
                        break;
                    case (int)KeyType.USER_KEY:
                        key = new UserKey(info, firstCreate, record.GetByteArray("KeyData"), Guid.Parse(record.GetString("KeyID")), record.GetDateTime("ValidFrom"), record.GetDateTime("ValidUntil"), state);
                        break;
                    case (int)KeyType.ONE_TIME_KEY:
                        key = new OneTimeKey(info, firstCreate, record.GetByteArray("KeyData"), Guid.Parse(record.GetString("KeyID")), record.GetDateTime("ValidFrom"), record.GetDateTime("ValidUntil"), state);
                        break;
                    case (int)KeyType.REGISTER_KEY:
                        key = new RegisterKey(info, Guid.Parse(record.GetString("KeyID")), firstCreate, record.GetByteArray("KeyData"), state);
                        break;
                    case (int)KeyType.ACCESS_CODE_KEY:
                        key = new AccessCodeKey(info, Guid.Parse(record.GetString("KeyID")), firstCreate, record.GetByteArray("KeyData"), state);
                        break;
                    case (int)KeyType.ROOT_ACCESS_KEY:
                        key = new RootAccessKey(info, firstCreate, record.GetByteArray("KeyData"), Guid.Parse(record.GetString("KeyID")), record.GetDateTime("ValidFrom"), record.GetDateTime("ValidUntil"), state);
                        break;
                    case (int)KeyType.PUBLIC_REGISTRATION_KEY:
                        key = new PublicRegistrationKey(info, Guid.Parse(record.GetString("KeyID")), firstCreate, record.GetByteArray("KeyData"), state);
                        break;
                    default:
                        // A KeyType value with no case here is skipped. Records after it are still
                        // turned into keys.
                        continue;
                }
                // Removing the handler before adding it leaves at most one subscription on the
                // object.
                key.PropertyChanged -= Key_PropertyChanged;
                key.PropertyChanged += Key_PropertyChanged;
                Keys.Add(key);

                // Caches the table the first time any record is read, which the delete path needs.
                if (!_tableDict.ContainsKey(record.Table.Name))
                {
                    _tableDict[record.Table.Name] = record.Table;
                }
            }
        }
    }
}
