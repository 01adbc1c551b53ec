using System.Collections.Generic;
using System;
using UTIL.Logging;
using PAL.StorageInterface.SQLite;
using PAL.StorageInterface.Cached;
using PAL.StorageInterface.Binary;

namespace PAL.StorageInterface.Interfaces
{
	/// <summary>
	/// Supplies a generic StorageSpace that can be used by any component, that need persistent or non-persistent space for some data
	/// </summary>
	public abstract class Storage
	{
		/// <summary>
		/// The row identifier name. Can not be changed
		/// </summary>
		public static string RowIdColumn
		{
			get
			{
				// Forwards the DbManager's RowID name, so every storage type uses the same row-id
				// column.
				return HAL.DbManager.Interfaces.DbManager.RowID;
			}
		}

		#region Table functions

		/// <summary>
		/// A table can/should always be created before data can/should be written into this table.
		/// If no references are defined, the new table will be isolated and will have no other referenced tables or vice versa.
		/// </summary>
		/// <param name="name">The table name must be: unique, Lower case</param>
		/// <param name="recordFields">Defines the column structure of the new table.</param>
		/// <param name="references">Each reference table referenced by this table. If a valid reference is passed (validity is only based on 
		/// the string itself, not the tables behind it) a foreign key will be created from the default "RowID" field of this table 
		/// to a field called "RowID" of the reference table. All references defined by this parameter are "deleteOnNull = true" references.</param>
		/// <returns>true, if the table could be created, false otherwise.</returns>
		public abstract bool CreateTable(string name, IDictionary<string, Type> recordFields, IList<StorageReference> references = null);

    
    /// <summary>
    /// A table can/should always be created before data can/should be written into this table.
    /// If an existing table name "name" already exist, the old table structure is extended with the new columns of the given
    /// <paramref name="recordFields"/>.
    /// </summary>
    /// <param name="name">The table name must be: unique, Lower case</param>
    /// <param name="recordFields">Defines the column structure of the existing table.
    /// </param>
    /// <param name="references">Each reference table referenced by this table. If a valid reference is passed (validity is only based on 
    /// the string itself, not the tables behind it) a foreign key will be created from the default "RowID" field of this table 
    /// to a field called "RowID" of the reference table. All references defined by this parameter are "deleteOnNull = true" references.
    /// This argument is used, if a new table with corresponding references is created, updated or not.</param>
    /// <returns>true, if the update was successful, false otherwise.</returns>
    public abstract bool UpdateTable(string name, IDictionary<string, Type> recordFields, IList<StorageReference> references = null);

    /// <summary>
    /// Gets needed information about a table
    /// </summary>
    /// <returns>the table with supplied informations, or a table with empty informations</returns>
    public abstract StorageTable GetTable(string tableName);

    /// <summary>
    /// Gets all needed information from all tables
    /// </summary>
    /// <returns>an array containing all tables with supplied informations, can be empty</returns>
    public abstract StorageTable[] GetTables();

    /// <summary>
    /// Determines whether this instance has the table with the specified name
    /// </summary>
    /// <param name="name">The table name</param>
    /// <returns>true, if a table with the name exists, false otherwise</returns>
    public abstract bool HasTable(string name);

    /// <summary>
    /// Truncate the specified tabled, meaning everything will be deleted, but the table will still exist
    /// </summary>
    /// <returns>true, if table truncation was successful, false otherwise</returns>
    /// <param name="table">Table.</param>
    public abstract bool TruncateTable(StorageTable table);

    /// <summary>
    /// Deletes the entire table and all its contents. Table and all its structure will be deleted
    /// </summary>
    /// <param name="table">The table that is to be deleted</param>
    /// <returns>if true, the table did exist and was deleted, false otherwise</returns>
    public abstract bool DeleteTable(StorageTable table);

    /// <summary>
    /// Determines whether a specific table has a row with the specified id.
    /// </summary>
    /// <param name="tableName">Table name.</param>
    /// <param name="rowId">Row Id of the table.</param>
    public abstract bool HasRowId (string tableName, Guid rowId);

    #endregion
    #region Record Functions

    /// <summary>
    /// This record is now ready for inserting into the supplied table. Some columns like "created" and "lastUpdated" and "userId" are filled with default values
    /// </summary>
    /// <returns>The newly created record</returns>
    /// <param name="table">the table to create the record for, cant be null.</param>
    public abstract StorageRecord CreateRecord(StorageTable table);
    /// <summary>
    /// Loades a whole table with all records or just a fraction of records, if a filter was stored
    /// </summary>
    /// <returns>StorageRecord[] with all records, can be empty or null.</returns>
    public abstract StorageRecord[] GetRecord(string tableName, StorageFilter filter = null);

		/// <summary>
		/// Updates the old record and returns the newly stored version of the record. This may not be 1:1 the same as <paramref name="newRecord"/> 
		/// as some columns for the storage can have different values, like lastUpdate, userId or others
		/// If the old value was not found it would be newly inserted, see <see cref="CreateRecord"/>. In this case new newRecord is returned.
		/// </summary>
		/// <param name="oldRecord">Old record. This should be the unmodified version of the record.</param>
		/// <param name="newRecord">New record.This should be the modified version of the record.</param>
		/// <returns>The record.</returns>
		public abstract StorageRecord UpdateRecord (StorageRecord oldRecord, StorageRecord newRecord);

    /// <summary>
    /// Deletes a record, if is exists. If the record has a primary key, this will use it to determin which of the tables to delete
    /// </summary>
    public abstract bool DeleteRecord(StorageRecord record);
    #endregion
    #region other functions

    /// <summary>
    /// This may not do anything, depending on what storage type this is used on
    /// </summary>
    public abstract void Flush();

    /// <summary>
    /// Create an index on a table for some special columns.
    /// </summary>
    /// <param name="indexName">The name of the Index to Create. Must be unique</param>
    /// <param name="tableName">the name of the Table to be indexed.</param>
    /// <param name="columns">A List of columns to index. These column names must exist in the tabled defined by <paramref name="tableName"/></param>
    public abstract void CreateIndex(string indexName, string tableName, IList<string> columns);

    /// <summary>
    /// Gets a string supplied in the <see cref="Storage"/> constructor, that can help to identify sub-types of storage like sqlitestorage that stores the location of the db in this variable
    /// </summary>
    public abstract string StorageOptions { get; }

    /// <summary>
    /// Gets a unique identifier for the <see cref="Storage"/> type
    /// </summary>
    public abstract StorageType StorageType { get; }
    #endregion

    /// <summary>
    /// Creats a new <see cref="Storage"/> of the corresponding type
    /// </summary>
    /// <returns>The created.</returns>
    /// <param name="type">The type of the Storage wanted.</param>
    /// <param name="storageOptions">Some storage specific options for what storage should do, which storage should be used or where it should store. 
    /// This type alone is most likely not enough, so like the DB path or something other identifier is needed.</param>
	public static Storage Create(StorageType type, string storageOptions = "", Action<object> StorageActionAfterInitializing = null)
    {
			// Only SQLITE needs storageOptions; RAW and MEMORY ignore it.
			// StorageActionAfterInitializing is never invoked.
			switch (type)
			{
				case StorageType.RAW:
					return new BinaryStorage ();
				case StorageType.MEMORY:
					return new CachedStorage ();
				case StorageType.SQLITE:
					{
						if (string.IsNullOrEmpty (storageOptions)) 
						{
							// Thrown before any connection is opened, since the path is the
							// connection string.
							throw new StorageException("StorageOptions Are empty or null. In this case the DB Path is not set!");
						}
            return new SQLiteStorage (storageOptions, SQLiteStorage.SQLITE_STORAGE_MASTER_TABLE);
					}
				default:
					// Thrown for any storage type value not listed above.
					throw new NotImplementedException();
			}
    }

    /// <summary>
    /// Returns a "virtual" copy of a <see cref="StorageRecord"/> that exists in another manager. 
    /// The new <see cref="StorageRecord"/> wont have the same UserId, BLEId, LastUpdate or other conditions that need the current storage object to be set.
    /// </summary>
    /// <returns>A deep copy of the record.</returns>
    /// <param name="record">Record.</param>
    public StorageRecord CopyVirtualRecord(StorageRecord record)
    {
      if (record == null)
      {
        return null;
      }
      // The new record comes from this storage's CreateRecord, so its type and defaults follow
      // this storage and not the source.
      StorageRecord newRecord = CreateRecord(record.Table);
      foreach (string key in record.Table.GetKeys())
      {
        // Columns of types not listed below, such as Guid, short or decimal, are not copied and
        // keep the new record's defaults.
        Type type = record.GetType(key);
        if (type == typeof(string))
        {
          // Values are passed along through typed getters; arrays are passed by reference, not
          // cloned.
          string value = record.GetString(key);
          newRecord.Set<string>(key, value);
        }
        else if (type == typeof(string[]))
        {
          string[] value = record.GetStringArray(key);
          newRecord.Set<string[]>(key, value);
        }
        else if (type == typeof(int))
        {
          int value = record.GetInt(key);
          newRecord.Set<int>(key, value);
        }
        else if (type == typeof(int[]))
        {
          int[] value = record.GetIntArray(key);
          newRecord.Set<int[]>(key, value);
        }
        else if (type == typeof(byte))
        {
          byte value = record.GetByte(key);
          newRecord.Set<byte>(key, value);
        }
        else if (type == typeof(byte[]))
        {
          byte[] value = record.GetByteArray(key);
          newRecord.Set<byte[]>(key, value);
        }
        else if (type == typeof(DateTime))
        {
          DateTime value = record.GetDateTime(key);
          newRecord.Set<DateTime>(key, value);
        }
        else if (type == typeof(double))
        {
          double value = record.GetDouble(key);
          newRecord.Set<double>(key, value);
        }
        else if (type == typeof(double[]))
        {
          double[] value = record.GetDoubleArray(key);
          newRecord.Set<double[]>(key, value);
        }
        else if (type == typeof(float))
        {
          float value = record.GetFloat(key);
          newRecord.Set<float>(key, value);
        }
        else if (type == typeof(float[]))
        {
          float[] value = record.GetFloatArray(key);
          newRecord.Set<float[]>(key, value);
        }
        else if (type == typeof(uint))
        {
          uint value = record.GetUInt(key);
          newRecord.Set<uint>(key, value);
        }
        else if (type == typeof(uint[]))
        {
          uint[] value = record.GetUIntArray(key);
          newRecord.Set<uint[]>(key, value);
        }
      }
      return newRecord;
    }
  }
}
