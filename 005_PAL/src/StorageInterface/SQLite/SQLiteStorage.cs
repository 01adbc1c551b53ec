/*
 * Implements the storage abstraction on top of an SQLite database manager: every table and record
 * operation becomes a statement run through the shared _dbManager. Each column created through
 * CreateTable or added through UpdateTable is also written as a row of table name, column name and
 * .NET type name into the storage_master table, which DeleteTable later clears. The constructor
 * creates the manager and then the metadata and version tables, so those exist before any other
 * call. Records are SQLiteStorageRecord instances filled from result rows, while UpdateRecord and
 * DeleteRecord turn records into column-to-DbValue maps for the manager's statement generators.
 * ColumnComparer decides which requested columns UpdateTable treats as new or changed.
 */
using System;
using System.Collections.Generic;
using HAL.DbManager.Interfaces;
using System.Linq;
using PAL.StorageInterface.Interfaces;

namespace PAL.StorageInterface.SQLite
{
  internal sealed class SQLiteStorage : Storage, IDisposable
  {
    /// <summary>
    /// Passed by Storage.Create as the manager's metadata table name; written by CreateTable and
    /// UpdateTable, and cleared per table by DeleteTable.
    /// </summary>
    public static string SQLITE_STORAGE_MASTER_TABLE = "storage_master";
    /// <summary>
    /// Created in the constructor with a single integer Version column.
    /// </summary>
    public static string SQLITE_STORAGE_VERSION_TABLE = "storage_version";

    private const int INITIAL_STORAGE_VERSION = 1;
    private const int ACTUAL_STORAGE_VERSION = 1;
    /// <summary>
    /// Shared by every method; created once in the constructor and its connection closed in
    /// Dispose.
    /// </summary>
    public    IDbManager _dbManager;

    public override string StorageOptions
    {
      get
      {
        // Read back from the manager, so it reflects whatever connection string the manager holds
        // rather than the raw options string.
        return _dbManager.ConnectionString;
      }
    }
    public override StorageType StorageType
    {
      get
      {
        return StorageType.SQLITE;
      }
    }

    /// <summary>
    /// The manager must exist before CreateSqliteStorageMetadata runs, since that method issues its
    /// CreateTable calls through it.
    /// </summary>
    public SQLiteStorage(string dbConection, string metaDataTable)
    {
      _dbManager = HAL.DbManager.Interfaces.DbManager.CreateDbManager(DbManagerType.SQLite, dbConection, metaDataTable);
      CreateSqliteStorageMetadata();
    }

    public override StorageRecord CreateRecord(StorageTable table)
    {
      // The record starts empty; its Set accepts only keys the table reports through HasKey, and
      // never the key "id".
      return new SQLiteStorageRecord(table);
    }

    public override bool CreateTable(string name, IDictionary<string, Type> recordFields, IList<StorageReference> references = null)
    {
      // An empty name or an existing table returns false without writing anything, so CreateTable
      // never alters an existing table; UpdateTable covers that case.
      if (string.IsNullOrEmpty(name) || _dbManager.hasTable(name))
      {
        return false;
      }
      var fields = new Dictionary<string, DbValueType>();

      var fieldsToAdd = new List<SortedDictionary<string, DbValue>>();

      // Each field yields a column type for the real table and one metadata row. Example: {"age":
      // int} for table "person" gives fields["age"] from ConvertFromSystemType(typeof(int)) and
      // the metadata row ("person", "age", "System.Int32").
      foreach (var item in recordFields)
      {
        fields[item.Key] = DbValue.ConvertFromSystemType(item.Value);

        var storageFields = new SortedDictionary<string, DbValue>();
        storageFields["TableName"]  = _dbManager.CreateDbValue(name);
        storageFields["ColumnName"] = _dbManager.CreateDbValue(item.Key);
        storageFields["DataType"]   = _dbManager.CreateDbValue(item.Value.FullName);

        fieldsToAdd.Add(storageFields);
      }

      // Set after the loop, so the primary key type replaces any type a caller gave for RowID; its
      // metadata row records System.String.
      fields["RowID"] = DbValueType.PrimaryKeyValue;

      var rowIdField = new SortedDictionary<string, DbValue>();
      rowIdField["TableName"]  = _dbManager.CreateDbValue(name);
      rowIdField["ColumnName"] = _dbManager.CreateDbValue("RowID");
      rowIdField["DataType"]   = _dbManager.CreateDbValue(typeof(string).FullName);
      fieldsToAdd.Add(rowIdField);

      bool createOk = _dbManager.CreateTable(name, fields, CreateForeignKeyReferenses(references));    //Create New Table

      // Metadata rows are written only when the table was created, all in one union insert; the
      // insert's outcome does not affect the returned value.
      if (createOk)
      {
        string sqlStatement = _dbManager.GenerateUnionInsertStatement(SQLITE_STORAGE_MASTER_TABLE, fieldsToAdd); //Create statement to push sqlite-metadata in sqlite-meta-data table
        _dbManager.ExecuteStatement(sqlStatement); //Push sqlite-metadata in sqlite-meta-data table

      }
      return createOk;
    }
    public override bool UpdateTable(string name, IDictionary<string, Type> recordFields, IList<StorageReference> references = null)
    {
      // The reverse of CreateTable's guard: the table must already exist.
      if (string.IsNullOrEmpty(name) || !_dbManager.hasTable(name))
      {
        return false;
      }
      IDictionary<string, Type> tableFields  = _dbManager.GetColumnsWithTypeForTable(name);
      if (tableFields == null || tableFields.Count == 0)
      {
        return false;
      }
      // Except keeps the requested columns for which no existing column compares equal under
      // ColumnComparer. Example: existing {age: int}, requested {age: long, city: string} keeps
      // both, age as a type change and city as a new column; requesting {age: int} keeps nothing.
      IEnumerable<KeyValuePair<string, Type>> fieldsToUpdate = recordFields.Except(tableFields, new ColumnComparer());
      if (fieldsToUpdate == null)
      {
        return false;
      }
      // Holds only the outcome of the last processed column, and stays false when no column needs
      // changing, so an update that requests only existing columns returns false.
      bool result = false;
      foreach (var item in fieldsToUpdate)
      {
        KeyValuePair<string, DbValueType> dbColumn = new KeyValuePair<string, DbValueType>(item.Key, DbValue.ConvertFromSystemType(item.Value));
        // A known name means a type change made in place; the metadata row for that column is left
        // as it was.
        if (tableFields.ContainsKey(item.Key))
        {
          result = _dbManager.UpdateColumn(name, dbColumn);
        }
        else
        {
          // A new column gets its metadata row only if AddColumn succeeded, and result then
          // becomes true only when that insert affected a row.
          result = _dbManager.AddColumn(name, dbColumn);
          if (result == true)
          {
            //Neuen Wert in die sqlitemetatabelle für Column stetzen
            var storageFields = new SortedDictionary<string, DbValue>();
            storageFields["TableName"]  = _dbManager.CreateDbValue(name);
            storageFields["ColumnName"] = _dbManager.CreateDbValue(item.Key);
            storageFields["DataType"]   = _dbManager.CreateDbValue(item.Value.FullName);
            var sqlite_master_table_statement = _dbManager.GenerateInsertStatement(SQLITE_STORAGE_MASTER_TABLE, storageFields, true);
            result = _dbManager.ExecuteStatement(sqlite_master_table_statement) > 0;
          }
        }
        if (!recordFields.ContainsKey(item.Key))
        {
          //Delete Column from Table and from storage_master
          _dbManager.DeleteColumn(name, dbColumn);
          _dbManager.DeleteColumn(SQLITE_STORAGE_MASTER_TABLE, dbColumn);
        }
      }

      return result;
    }

    /// <summary>
    /// Maps each storage enum value to the manager's enum of the same name; unmatched values keep
    /// NO_ACTION and NO_ACTION_TYPE. A null list yields null, which CreateTable passes to the
    /// manager unchanged.
    /// </summary>
    private List<DbReference> CreateForeignKeyReferenses(IList<StorageReference> storageReferences)
    {
      if (storageReferences == null)
      {
        return null;
      }
      var foreinKeyReferences = new List<DbReference>();
      foreach (var item in storageReferences)
      {
        ACTION actionType = ACTION.NO_ACTION;
        ACTIONTYPE onType   = ACTIONTYPE.NO_ACTION_TYPE;
        switch (item.Action)
        {
          case ONACTION.DELETE:
            actionType = ACTION.DELETE;
            break;
          case ONACTION.UPDATE:
            actionType = ACTION.UPDATE;
            break;
          case ONACTION.NO_ACTION:
            actionType = ACTION.NO_ACTION;
            break;
          default:
            break;
        }
        switch (item.ActionType)
        {
          case ONACTIONTYPE.NO_ACTION_TYPE:
            onType = ACTIONTYPE.NO_ACTION_TYPE;
            break;
          case ONACTIONTYPE.CASCADE:
            onType = ACTIONTYPE.CASCADE;
            break;
          default:
            break;
        }

        foreinKeyReferences.Add(_dbManager.CreateDbReference(item.ReferenceTable, actionType, onType, item.ExportReferenceFields()));
      }
      return foreinKeyReferences;
    }

    /// <summary>
    /// The WHERE clause uses every non-null column value, so a row is deleted only when all of them
    /// match; columns of types not listed below are left out of the condition. Returns true when at
    /// least one row was deleted.
    /// </summary>
    public override bool DeleteRecord(StorageRecord record)
    {
      var tableKeys = record.Table.GetKeys();

      var whereArgs = new Dictionary<string, DbValue>();
      foreach (var item in tableKeys)
      {
        if (record.Get<object>(item) != null)
        {
          Type type = record.GetType(item);
          // DateTime and char values are compared through their string form from GetString.
          if (type == typeof(string) || type == typeof(char) || type == typeof(DateTime))
          {
            whereArgs[item] = _dbManager.CreateDbValue(record.GetString(item));
          }
          else if (type == typeof(int) || type == typeof(short) || type == typeof(byte))
          {
            whereArgs[item] = _dbManager.CreateDbValue(record.GetInt(item));
          }
          else if (type == typeof(byte[]))
          {
            whereArgs[item] = _dbManager.CreateDbValue(record.GetByteArray(item));
          }
          else if (type == typeof(float) || type == typeof(decimal) || type == typeof(Double))
          {
            whereArgs[item] = _dbManager.CreateDbValue(Convert.ToDouble(record.Get<object>(item)));
          }
          else if (type == typeof(Guid))
          {
            whereArgs[item] = _dbManager.CreateDbValue(record.Get<Guid>(item));
          }
        }
      }
      var sqlStatement = _dbManager.GenerateDeleteStatement(record.Table.Name, whereArgs);

      return _dbManager.ExecuteStatement(sqlStatement) > 0;
    }

    /// <summary>
    /// Metadata rows are deleted first; when none exist, as for a table made without CreateTable,
    /// the method returns false and the table itself is kept.
    /// </summary>
    public override bool DeleteTable(StorageTable table)
    {
      if (table == null)
      {
        return false;
      }
      var whereArgs = new SortedDictionary<string, DbValue>();
      whereArgs["TableName"] = _dbManager.CreateDbValue(table.Name);
      string sqlStatement = _dbManager.GenerateDeleteStatement(SQLITE_STORAGE_MASTER_TABLE, whereArgs);

      if (_dbManager.ExecuteStatement(sqlStatement) == 0)
      {
        return false;
      }
      return _dbManager.DeleteTable(table.Name);
    }

    public override void Flush()
    {
      throw new NotImplementedException();
    }

    public override StorageRecord[] GetRecord(string tableName, StorageFilter filter = null)
    {
      // An empty name or an unknown table yields an empty array, never null.
      if (string.IsNullOrEmpty(tableName))
      {
        return new StorageRecord[0];
      }

      StorageTable table = null;
      // Matches the name exactly and case-sensitively against all tables, so each call also reads
      // the column info of every table.
      foreach (var item in GetTables())
      {
        if (item.Name == tableName)
        {
          table = item;
          break;
        }
      }

      if (table == null)
      {
        return new StorageRecord[0];
      }

      // The name reaches the statement only after it matched a table name read from sqlite_master.
      string sqlStatement = string.Format("SELECT * FROM {0}", tableName);

      var resultSet = _dbManager.ArrayDictForSql(tableName, sqlStatement);


      // Only the rows the filter accepts are returned; without a filter, all rows.
      StorageRecord[] returnRecords = new StorageRecord[resultSet.Count];
      // Rejected rows are skipped without taking a slot, and Array.Resize trims the unused tail.
      // Example: 5 rows with 2 accepted gives an array resized from 5 to 2.
      int count = 0;
      foreach (var set in resultSet)
      {
        SQLiteStorageRecord record = new SQLiteStorageRecord(table);
        foreach (var item in set)
        {
          // Values go in as native values; Set drops keys the table lacks and the key "id".
          record.Set<object>(item.Key, item.Value.nativeValueType);
        }
        if (filter != null && !filter.Execute(record))
        {
          continue;
        }
        returnRecords[count] = record;
        count++;
      }

      Array.Resize(ref returnRecords, count);
      return returnRecords;
    }

    public override StorageTable GetTable(string tableName)
    {
      // Single quotes are doubled to keep the name inside the literal; a null name formats as an
      // empty literal.
      string sqlStatement = string.Format("SELECT name FROM sqlite_master where type = 'table' And name = '{0}'", tableName?.Replace("'", "''"));
      string nameOfTable  = _dbManager.stringForSql(sqlStatement);
      IDictionary<string, Type> tableFields = _dbManager.GetColumnsWithTypeForTable(tableName);
      return new StorageTable(nameOfTable, tableFields);
    }

    public override StorageTable[] GetTables()
    {
      string sqlStatement = "SELECT name FROM sqlite_master where type = 'table'";
      List<string> nameOfTables = (List<string>)_dbManager.stringArrayForSql(sqlStatement);

      // The sqlite_master query lists every table, so the result includes storage_master and
      // storage_version too.
      var returnTables = new StorageTable[nameOfTables.Count];
      int count = 0;
      foreach (string table in nameOfTables)
     
      {
        IDictionary<string, Type> tableFields = _dbManager.GetColumnsWithTypeForTable(table);
        returnTables[count] = new StorageTable(table, tableFields);
        count++;
      }

      return returnTables;
    }

    public override bool HasTable(string name)
    {
      return _dbManager.hasTable(name);
    }

    public override bool TruncateTable(StorageTable table)
    {
      // Counts deleted rows, so truncating a table that is already empty returns false; the name
      // is quoted as an identifier.
      return _dbManager.ExecuteStatement("delete from " + QuoteIdentifier(table.Name)) > 0;
    }

    public override StorageRecord UpdateRecord(StorageRecord oldRecord, StorageRecord newRecord)
    {
      // If either record is null, newRecord is returned as given without touching the database.
      if (oldRecord == null || newRecord == null)
      {
        return newRecord;
      }
      var oldColumns = new Dictionary<string, DbValue>();
      var newColumns = new Dictionary<string, DbValue>();
      // Columns come from the old record's table; a null value leaves that column out of its
      // record's map, so it neither narrows the lookup nor gets written.
      foreach (var columnName in oldRecord.Table.GetKeys())
      {
        Type columnType = oldRecord.GetType(columnName);
        bool oldRecordHasKey = true;
        bool newRecordHasKey = true;
        if (oldRecord.Get<object>(columnName) == null) { oldRecordHasKey = false; }
        if (newRecord.Get<object>(columnName) == null) { newRecordHasKey = false; }
        if (columnType == typeof(string))
        {
          if (newRecordHasKey) { newColumns[columnName] = _dbManager.CreateDbValue(newRecord.Get<string>(columnName)); }
          if (oldRecordHasKey) { oldColumns[columnName] = _dbManager.CreateDbValue(oldRecord.Get<string>(columnName)); }
        }
        else if (columnType == typeof(double))
        {
          if (newRecordHasKey) { newColumns[columnName] = _dbManager.CreateDbValue(newRecord.Get<double>(columnName)); }
          if (oldRecordHasKey) { oldColumns[columnName] = _dbManager.CreateDbValue(oldRecord.Get<double>(columnName)); }
        }
        else if (columnType == typeof(byte[]))
        {
          if (newRecordHasKey) { newColumns[columnName] = _dbManager.CreateDbValue(newRecord.Get<byte[]>(columnName)); }
          if (oldRecordHasKey) { oldColumns[columnName] = _dbManager.CreateDbValue(oldRecord.Get<byte[]>(columnName)); }
        }
        else if (columnType == typeof(int))
        {
          if (newRecordHasKey) { newColumns[columnName] = _dbManager.CreateDbValue(newRecord.GetInt(columnName)); }
          if (oldRecordHasKey) { oldColumns[columnName] = _dbManager.CreateDbValue(oldRecord.GetInt(columnName)); }
        }
        else if (columnType == typeof(DateTime))
        {
          if (newRecordHasKey) { newColumns[columnName] = _dbManager.CreateDbValue(newRecord.GetDateTime(columnName)); }
          if (oldRecordHasKey) { oldColumns[columnName] = _dbManager.CreateDbValue(oldRecord.GetDateTime(columnName)); }
        }
        else if (columnType == typeof(Guid))
        {
          if (newRecordHasKey) { newColumns[columnName] = _dbManager.CreateDbValue(newRecord.Get<Guid>(columnName)); }
          if (oldRecordHasKey) { oldColumns[columnName] = _dbManager.CreateDbValue(oldRecord.Get<Guid>(columnName)); }
        }
        else
        {
          // Any other type is read through Get<string>, which converts non-string values with
          // ToString.
          if (newRecordHasKey) { newColumns[columnName] = _dbManager.CreateDbValue(newRecord.Get<string>(columnName)); }
          if (oldRecordHasKey) { oldColumns[columnName] = _dbManager.CreateDbValue(oldRecord.Get<string>(columnName)); }
        }
      }

      // Finds stored rows that match all non-null values of the old record.
      var sqlStatement = _dbManager.GenerateSelectStatement(oldRecord.Table.Name, oldColumns);

      IList<IDictionary<string, DbValue>> resultSet = _dbManager.ArrayDictForSql(sqlStatement);
      int rowsAffected = 0;
      // No match means the new values are inserted; otherwise every row matching the old values is
      // updated to the new ones.
      if (resultSet.Count == 0) //INSERT? 
      {
        // Inserts newColumns, so the values written are the new record's.
        rowsAffected = _dbManager.GenerateAndExecuteInsertStatement(newRecord.Table.Name, newColumns);
      }
      else //UPDATE? 
      {
        rowsAffected = _dbManager.GenerateAndExecuteUpdateStatement(newRecord.Table.Name, newColumns, oldColumns);
      }

      if (rowsAffected > 0) //Neuen sqlite Datensatz holen (weiß nicht ob wichtig)
      {
        // Selects the rows matching the new record's non-null values. Each row overwrites the same
        // keys, so the returned record holds the last matching row.
        sqlStatement = _dbManager.GenerateSelectStatement(newRecord.Table.Name, newColumns);

        IList<IDictionary<string, DbValue>> recordSet = _dbManager.ArrayDictForSql(sqlStatement);
        SQLiteStorageRecord returnRecord = new SQLiteStorageRecord(newRecord.Table); ;
        foreach (IDictionary<string, DbValue> row in recordSet)
        {
          foreach (KeyValuePair<string, DbValue> item in row)
          {
            //  Reference type
            //  object
            //  Arrays
            //  string  (string or char)
            switch (item.Value.DbValueType)
            {
              //  Reference type
              case DbValueType.BlobValue:
                returnRecord.Set(item.Key, item.Value.GetValue<byte[]>());
                break;

              //  numeric
              case DbValueType.DateTimeValue:
                // Text that fails to parse leaves DateTime.MinValue in the returned record.
                DateTime temp = DateTime.MinValue;
                DateTime.TryParse(item.Value.GetValue<string>(), out temp);
                returnRecord.Set(item.Key, temp);//datetime
                break;
              case DbValueType.DoubleValue:
                returnRecord.Set(item.Key, item.Value.GetValue<Double>());//double or float/decimal
                break;
              case DbValueType.IntValue:
                returnRecord.Set(item.Key, item.Value.GetValue<int>());//int or short or byte
                break;
              //  string
              case DbValueType.StringValue:
                returnRecord.Set(item.Key, item.Value.GetValue<string>()); //char
                break;
              //  object
              default:
                returnRecord.Set(item.Key, item.Value.GetValue<string>());
                break;
            }

          }
        }
        return returnRecord;
      }

      // When no row was written, the caller's newRecord comes back unchanged.
      return newRecord;
    }

    public override bool HasRowId(string tableName, Guid rowId)
    {
      if (string.IsNullOrEmpty(tableName))
      {
        return false;
      }

      // The Guid is written in its default hyphenated form inside a quoted literal, so only a
      // rowid stored as that exact text matches.
      var stmt = $"Select count(rowId) From {QuoteIdentifier(tableName)} where rowid = '{rowId}'";
      return _dbManager.intForSql(stmt) > 0;
    }

    public override void CreateIndex(string indexName, string tableName, IList<string> columns)
    {
      if (columns == null || columns.Count == 0 || string.IsNullOrEmpty(indexName))
      {
        return;
      }
      // Example: columns ["a", "b"] build ("a", "b", and the trailing comma and space are cut,
      // giving ("a", "b").
      string cols = "(";
      foreach (var item in columns)
      {
        cols += QuoteIdentifier(item) + ", ";
      }
      cols = cols.Substring(0, cols.Length - 2) + ")";
      // IF NOT EXISTS turns a repeated call with the same index name into a no-op.
      string stmt = $"CREATE INDEX IF NOT EXISTS {QuoteIdentifier(indexName)} ON {QuoteIdentifier(tableName)} {cols}";

      _dbManager.ExecuteStatement(stmt);
    }

    /// <summary>
    /// Creates an SQLiteMeta Table to store structure of DB
    /// </summary>
    private void CreateSqliteStorageMetadata()
    {
      //Create SQLite Metadata Table
      var metaTableFields = new Dictionary<string, DbValueType>();
      metaTableFields.Add("TableName",  DbValueType.StringValue); //See: https://de.wikipedia.org/wiki/Datenbankschema#Metadatenbank
      metaTableFields.Add("ColumnName", DbValueType.StringValue);
      metaTableFields.Add("DataType",   DbValueType.StringValue);

      // Runs on every construction, including on a database that already has these tables.
      _dbManager.CreateTable(SQLITE_STORAGE_MASTER_TABLE, metaTableFields, null);

      //Create SQLite Versioning Table
      metaTableFields.Clear();
      // The dictionary is cleared and reused, so the version table gets only the Version column.
      metaTableFields.Add("Version", DbValueType.IntValue);
      _dbManager.CreateTable(SQLITE_STORAGE_VERSION_TABLE, metaTableFields, null);
    }

    private static string QuoteIdentifier(string name)
    {
      // Embedded double quotes are doubled and null becomes an empty identifier. Example: my"tab
      // becomes "my""tab".
      return "\"" + (name ?? string.Empty).Replace("\"", "\"\"") + "\"";
    }

    public void Dispose()
    {
      _dbManager.CloseConnection();
    }
  }

  /// <summary>
  /// Equality used by UpdateTable's Except: two columns are equal when name and type both match, or
  /// when either one is named RowID.
  /// </summary>
  internal class ColumnComparer : IEqualityComparer<KeyValuePair<string, Type> >
  {

    public bool Equals(KeyValuePair<string, Type> x, KeyValuePair<string, Type> y)
    {

      //RowID must not be in first place in the Table DB
      if (x.Key == HAL.DbManager.Interfaces.DbManager.RowID || y.Key == HAL.DbManager.Interfaces.DbManager.RowID) { return true; }

      //Check whether the compared KeyValuePairs are equal.
      if (x.Key == y.Key && x.Value == y.Value)
      {
        return true;
      }

      return false;
    }

    public int GetHashCode(KeyValuePair<string, Type> obj)
    {
      return obj.GetHashCode();
    }
  }
}
