/*
 * Maps instances of a class onto a storage table named after that class, using reflection on the
 * type's instance fields to get column names and types. The constructor picks the backend from the
 * settings, then opens or creates the table, widening an existing table when needed. Set converts
 * each object's values into storable forms and writes them by row id, and Get reads every record
 * back through the reverse conversions. The async methods run the synchronous ones on the thread
 * pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using PAL.StorageInterface.Interfaces;
using UTIL.Logging;

namespace SAL.DynamicStorage
{
    public class DynamicStorageManager<T> : IDynamicStorageManager<T> where T : class, IStorageObject, new()
    {
        private Storage _storage;
        private string _tableName;
        private StorageTable _table;

        private Type _genericType;

        // Used for comparing
        private Dictionary<string, Type> _genericFields;

        // Used for creation
        private Dictionary<string, Type> _dedicatedFields;

        /// <summary>
        /// Types stored as delimited text through SerializationFactory. The list is rebuilt on
        /// every read of this property, and Set and SetValue check it once per member.
        /// </summary>
        public IList<Type> SerializableDataTypes => new List<Type> {typeof(string[])};

        /// <summary>
        /// storageOptions reaches only the Database and File backends, and the callback reaches
        /// only the Database one. An unrecognised settings type throws NotImplementedException
        /// before any storage is created.
        /// </summary>
        public DynamicStorageManager(DynamicStorageSettings settings, String storageOptions = "", Action<Object> StorageActionAfterInitializing = null)
        {
            _genericType = typeof(T);

            // The table name is the type's simple name, so types with the same name in different
            // namespaces map to the same table.
            _tableName = _genericType.Name;

            var typeInfo = _genericType.GetTypeInfo();
            // This must exist before GetProperties runs, because that method fills it as a side
            // effect with the same entries it returns.
            _dedicatedFields = new Dictionary<string, Type>();
            _genericFields = GetProperties(typeInfo);


            switch (settings.Type)
            {
                case DynamicStorageType.Binary:
                    _storage = Storage.Create(StorageType.BinaryFile);
                    break;
                case DynamicStorageType.Cached:
                    _storage = Storage.Create(StorageType.Cached);
                    break;
                case DynamicStorageType.Database:
                    _storage = Storage.Create(StorageType.Relational, storageOptions, StorageActionAfterInitializing);
                    break;
                case DynamicStorageType.File:
                    _storage = Storage.Create(StorageType.XmlFile, storageOptions);
                    break;
                default:
                    throw new NotImplementedException("Storage Settings unknown");
            }

            // Create Table if not already exists
            if (_storage.HasTable(_tableName))
            {
                // Table exists... get it :)
                _table = GetTableFromStorage(_tableName);

                Int32 storageKeysCount = _table.GetKeys().Length;
                Int32 typeKeysCount = _genericFields.Keys.Count;

                // The table is updated only when it stores no more columns than the type has. For
                // example, 3 stored columns against 5 fields updates it, while 6 against 5 leaves
                // it unchanged.
                if (storageKeysCount <= typeKeysCount)
                {
                    _storage.UpdateTable(_tableName, _genericFields);

                    _table = null;
                    // Reading the table again makes _table reflect the new column set, which the
                    // HasKey checks in Set depend on.
                    _table = GetTableFromStorage(_tableName);
                }
            }
            else
            {
                _storage.CreateTable(_tableName, _dedicatedFields);
                _table = _storage.GetTable(_tableName);
            }
        }

        /// <summary>
        /// Each element becomes a fresh record filled from every reflected member and is then
        /// written under its RowID. A null array is ignored.
        /// </summary>
        public void Set(params T[] data)
        {
            if (data == null)
                return;

            String setActionLogstring = "WriteRequest for: " +_tableName+ "\n";
            foreach (var property in data)
            {
                var record = _storage.CreateRecord(_table);
                foreach (var field in _genericFields.Keys)
                {
                    var value = GetValue(property, field);

                    // Members that have no matching column are not written, but they still appear
                    // in the log text.
                    if (_table.HasKey(field))
                    {
                        Type propertyType = _genericFields[field];

                        if (propertyType == typeof(Byte[]))
                        {
                            record.Set(field, (Byte[]) value);
                        }
                        else if (propertyType == typeof(DateTime))
                        {
                            // DateTime and Guid values are stored as their default text. SetValue
                            // converts that text back only when the member is found as a property,
                            // not as a field.
                            record.Set(field, ((DateTime) value).ToString());
                        }
                        else if (propertyType == typeof(Guid))
                        {
                            record.Set(field, ((Guid) value).ToString());
                        }
                        else if(SerializableDataTypes.Contains(propertyType))
                        {
                            record.Set(field, SerializationFactory.SerializeValue(propertyType, value));
                        }
                        else
                        {
                            record.Set(field, value);
                        }
                    }

                    setActionLogstring += "\t"+field+" : "+_genericFields[field].Name +" = " + (value != null ? value.ToString() : null) + "\n";
                }

                // WriteData uses this RowID to decide whether to overwrite an existing row or
                // write the record as it is.
                WriteData(record, property.RowID, property);
            }
            
            Log.Error(setActionLogstring);
        }

        /// <summary>
        /// A null filter reads every record, and the results keep the order in which storage
        /// returns them.
        /// </summary>
        public T[] Get()
        {
            // Read all
            StorageRecord[] readRecords = _storage.GetRecord(_tableName, null);
            T[] sortedRecords = new T[readRecords.Length];
            int i = 0;

            foreach (var record in readRecords)
            {
                Guid rowId = Guid.Empty;
                if (record.Table.HasKey(Storage.RowIdColumn))
                {
                    rowId = record.Get<Guid>(Storage.RowIdColumn);
                }

                var property = new T();

                foreach (var column in _genericFields.Keys)
                {
                    var columnType = _genericFields[column];
                    SetValue(property, column, record.Get<object>(column));
                }

                // This is assigned after the member loop, so the stored row id replaces any value
                // a RowID member received in that loop.
                property.RowID = rowId;
                sortedRecords[i] = property;
                i++;
            }

            return sortedRecords;
        }

        public Task<T[]> GetAsync()
        {
            return Task.Run(() => Get());
        }

        /// <summary>
        /// Deletes by row id alone, using an otherwise empty record as the selector. On success the
        /// caller's variable is set to null; a null argument returns false.
        /// </summary>
        public bool Remove(ref T storageObject)
        {
            if (storageObject == null)
                return false;

            int hashCode = storageObject.GetHashCode();

            StorageRecord deleteRecord = _storage.CreateRecord(_table);
            deleteRecord.Set(Storage.RowIdColumn, storageObject.RowID);

            var response = _storage.DeleteRecord(deleteRecord);

            if (response)
            {
                storageObject = null;
            }

            return response;
        }

        public bool HasRowId(Guid rowId)
        {
            return _storage.HasRowId(_tableName, rowId);
        }

        /// <summary>
        /// The ref here points at the lambda's captured copy, so the caller's reference stays set
        /// even after a successful delete.
        /// </summary>
        public Task<Boolean> RemoveAsync(T item)
        {
            return Task.Run(() => Remove(ref item));
        }

        public Task RemoveAllAsync()
        {
            return Task.Run(() => { _storage.TruncateTable(_table); });
        }
        

        /// <summary>
        /// Loads and converts every record, then scans them in order by RowID; it returns null when
        /// none matches.
        /// </summary>
        public T GetEntryForRowId(Guid rowId)
        {
            var items = Get();
            T result = null;
            foreach (var item in items)
            {
                if (item.RowID == rowId)
                    return item;
            }

            return result;
        }

        public Task SetAsync(params T[] data)
        {
            return Task.Run(() => Set(data));
        }

        /// <summary>
        /// When storage has no row with this id, the record is passed as both selector and data.
        /// Otherwise a selector holding only the id as text picks the row to overwrite.
        /// </summary>
        private void WriteData(StorageRecord record, Guid rowId, T instance)
        {
            if (record == null)
                return;

            if (!_storage.HasRowId(record.Table.Name, rowId))
            {
                _storage.UpdateRecord(record, record);
            }
            else
            {
                var rowSelect = _storage.CreateRecord(_table);

                rowSelect.Set(Storage.RowIdColumn, rowId.ToString());

                _storage.UpdateRecord(rowSelect, record);
            }
        }
        
        /// <summary>
        /// Only fields declared on T itself, public or private, are seen. For a name containing
        /// angle brackets, the text between them is kept: "&lt;Id&gt;k__BackingField" gives
        /// startPos 1, length 2 and the column "Id".
        /// </summary>
        private Dictionary<string, Type> GetProperties(TypeInfo typeInfo)
        {
            Dictionary<string, Type> result = new Dictionary<string, Type>();

            if (typeInfo == null)
                return result;

            foreach (var fieldInfo in typeInfo.DeclaredFields)
            {
                if (fieldInfo.IsStatic)
                    continue;

                var propertyName = fieldInfo.Name;

                if (fieldInfo.Name.Contains("<") && fieldInfo.Name.Contains(">"))
                {
                    int startPos = fieldInfo.Name.IndexOf('<') + 1;
                    int length = propertyName.IndexOf('>') - startPos;

                    propertyName = fieldInfo.Name.Substring(startPos, length);
                }

                result[propertyName] = fieldInfo.FieldType;
                _dedicatedFields[propertyName] = fieldInfo.FieldType;
            }

            return result;
        }

        /// <summary>
        /// Looks up a field first and a property second under the same name. When neither exists it
        /// returns a NIL object instead of null, so a missing member can be told apart from a null
        /// value.
        /// </summary>
        private object GetValue(T data, string property)
        {
            Type instanceType = _genericType ?? data.GetType();
            if (instanceType == null)
                return new NIL();

            var field = instanceType.GetRuntimeField(property);
            PropertyInfo info = null;
            if (field == null)
            {
                info = instanceType.GetRuntimeProperty(property);
            }
            else
            {
                return field.GetValue(data);
            }

            if (info == null)
                return new NIL();

            return info.GetValue(data);
        }

        /// <summary>
        /// Uses the same lookup as GetValue and returns false when no member matches. Fields only
        /// get string[] deserialization, while properties also have Guid and DateTime text parsed;
        /// unparsable text leaves Guid.Empty or DateTime.MinValue from TryParse.
        /// </summary>
        private bool SetValue(T data, string property, object value)
        {
            Type instanceType = _genericType ?? data.GetType();
            if (instanceType == null)
                return false;

            var field = instanceType.GetRuntimeField(property);
            PropertyInfo info = null;
            if (field == null)
            {
                info = instanceType.GetRuntimeProperty(property);
            }
            else
            {
                if (SerializableDataTypes.Contains(field.FieldType))
                {
                    value = SerializationFactory.DeserializeValue(field.FieldType, value);
                }

                field.SetValue(data, value);
                return true;
            }

            if (info == null)
                return false;

            if (info.PropertyType == typeof(Guid))
            {
                Guid guidValue;
                Guid.TryParse(value.ToString(), out guidValue);
                value = guidValue;
            }
            else if (info.PropertyType == typeof(DateTime) && value is string)
            {
                DateTime dateValue;
                DateTime.TryParse((string) value, out dateValue);
                value = dateValue;
            }
            else if (SerializableDataTypes.Contains(info.PropertyType))
            {
                value = SerializationFactory.DeserializeValue(info.PropertyType, value);
            }

            info.SetValue(data, value);
            return true;
        }

        private StorageTable GetTableFromStorage(string name)
        {
            foreach (StorageTable table in _storage.GetTables())
            {
                if (table.Name == name)
                    return table;
            }

            return null;
        }

        private void HandleInconsistentStorage()
        {
            throw new InconsistentStorageException("Properties of class differs from Storage Properties");
        }

        private void HandleNotSupportedStorageProperties(string propertyName)
        {
            string supportedTypes = "";

            supportedTypes = supportedTypes.Substring(0, supportedTypes.Length - 2);

            throw new InconsistentStorageException(string.Format("Type of {0} is not supported. Supported Storage Types are {1}", propertyName, supportedTypes));
        }
    }


    
    /// <summary>
    /// Marker object for a member that reflection could not find.
    /// </summary>
    internal class NIL
    {
        public NIL()
        {
        }
    }

    internal class InconsistentStorageException : Exception
    {
        public InconsistentStorageException(string message) : base(message)
        {
        }
    }
}
