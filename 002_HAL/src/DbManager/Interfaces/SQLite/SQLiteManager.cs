/*
 * Wraps one native SQLite connection through SQLitePCL's raw API and exposes it as an IDbManager.
 * OpenConnection creates the handle that the executing and reading methods need; without it most
 * of them return empty results, -1, 0 or false. SQL text is built by string concatenation, with
 * apostrophes doubled inside quoted values, while the generate-and-execute insert and update paths
 * bind values as parameters in sorted column order. Reads turn each row into a
 * column-name-to-DbValue dictionary, choosing the read type from the column's declared SQLite type
 * or from .NET type names kept in a separate metadata table. ExecuteStatement and the
 * generate-and-execute methods hold a monitor lock on the connection handle while their statement
 * runs.
 */
using System.Data;
using SQLitePCL;

namespace HAL.DbManager.Interfaces.SQLite
{
    /// <summary>
    /// Database manager for SQLite
    /// </summary>
    internal class SQLiteManager : IDbManager
    {
        #region Instance Variables
        /// <summary>
        /// The native connection from sqlite3_open_v2. A non-null value makes ConnectionState
        /// report OPEN, and the same object is the lock taken by BeginTransaction, so locked
        /// statements on one manager run one at a time.
        /// </summary>
        private sqlite3? _dbHandler;

        /// <summary>
        /// Name of the table that records a .NET type name for each column, queried by
        /// GetMetaDataForTable through its Tablename, ColumnName and DataType columns; it is placed
        /// into SQL unquoted.
        /// </summary>
        private readonly string _metaDataTableName;
        #endregion

        #region Init
        /// <summary>
        /// Stores the settings only and opens no connection. Batteries_V2.Init sets up SQLitePCL's
        /// native SQLite provider, which has to happen before any raw call.
        /// </summary>
        public SQLiteManager(string connectionString, string metaDataTableName)
        {
            ConnectionString = connectionString;
            _metaDataTableName = metaDataTableName;
            Batteries_V2.Init();
        }
        #endregion

        #region IDbManager Implementation

        /// <summary>
        /// Treated as a file path: OpenConnection passes it to sqlite3_open_v2 and creates its
        /// parent folder.
        /// </summary>
        public string ConnectionString { get; private set; }

        /// <summary>
        /// Reflects only whether a handle is held, without asking SQLite; CloseConnection clearing
        /// the handle is what turns it back to CLOSED.
        /// </summary>
        public ConnectionState ConnectionState
        {
            get
            {
                if (_dbHandler != null)
                {
                    return Interfaces.ConnectionState.OPEN;
                }

                return Interfaces.ConnectionState.CLOSED;
            }
        }

        public DbValue CreateDbValue(object? value)
        {
            return new SQLiteValue(value);
        }

        /// <summary>
        /// Returns -1 for an empty statement, no connection or an SQLite error, otherwise the
        /// changed-row count. sqlite3_exec runs every semicolon-separated statement in the text.
        /// Callers such as AddColumn treat any non-negative result as success, since DDL statements
        /// change no rows.
        /// </summary>
        public int ExecuteStatement(string sqlStatement)
        {
            if (String.IsNullOrEmpty(sqlStatement) || ConnectionState == Interfaces.ConnectionState.CLOSED)
            {
                return -1;
            }

            // The lock is taken before exec and released on both outcomes, so no path leaves it
            // held.
            BeginTransaction();
            string exceptionString = "";
            if (raw.sqlite3_exec(_dbHandler, sqlStatement, out exceptionString) != raw.SQLITE_OK)
            {
                Rollback();
                return -1;
            }

            // sqlite3_changes counts rows changed by the most recent INSERT, UPDATE or DELETE on
            // this connection, read while the lock is still held.
            int result = raw.sqlite3_changes(_dbHandler);
            Commit();

            return result;
        }

        /// <summary>
        /// Columns and values are filled in the same loop, so they stay aligned in the dictionary's
        /// enumeration order. With withApostrophe each value is quoted and inner apostrophes are
        /// doubled, so a value whose text is it's becomes 'it''s'; without it the value text goes
        /// in raw, which lets callers pass parameter markers or numeric literals.
        /// </summary>
        public string GenerateInsertStatement(string tableName, IDictionary<string, DbValue> columnValuePairs, bool withApostrophe)
        {
            if (String.IsNullOrEmpty(tableName))
            {
                return "";
            }

            string insert = "INSERT INTO {0} {1} VALUES {2}";
            string columns = "(";
            string values = "(";

            foreach (var kvp in columnValuePairs)
            {
                columns += kvp.Key + ",";
                if (!withApostrophe)
                {
                    values += kvp.Value?.ToString() + ",";
                }
                else
                {
                    values += "'" + kvp.Value?.ToString()?.Replace("'", "''") + "',";
                }
            }

            // Drops the trailing comma left by the loop before closing the list.
            columns = columns.Substring(0, columns.Length - 1);
            columns += ")";

            values = values.Substring(0, values.Length - 1);
            values += ")";

            insert = String.Format(insert, tableName, columns, values);

            return insert;
        }

        /// <summary>
        /// Produces one multi-row INSERT. The column list comes from the first row only, so every
        /// row must have the same keys, and the SortedDictionary keeps those keys in the same order
        /// in each row. Every value is quoted with apostrophes doubled. Example: rows {a:1,b:2} and
        /// {a:3,b:4} give INSERT INTO t (a,b) VALUES ('1','2'),('3','4'). At least one row is
        /// needed, since trimming an empty values string throws.
        /// </summary>
        public string GenerateUnionInsertStatement(string tableName, List<SortedDictionary<String, DbValue>> rowsToInsert)
        {
            if (String.IsNullOrEmpty(tableName))
            {
                return "";
            }

            string insert = "INSERT INTO {0} {1} VALUES {2}";
            string columns = "(";
            bool setColumns = false;
            string values = "";

            foreach (var columnValuePairs in rowsToInsert)
            {
                string row = "(";
                foreach (var kvp in columnValuePairs)
                {
                    if (!setColumns)
                    {
                        columns += kvp.Key + ",";
                    }

                    row += "'" + kvp.Value?.ToString()?.Replace("'", "''") + "',";
                }

                // The first row's keys are closed into the column list once; later rows only add
                // values.
                if (!setColumns)
                {
                    setColumns = true;
                    columns = columns.Substring(0, columns.Length - 1);
                    columns += ")";
                }
                row = row.Substring(0, row.Length - 1);
                row += ")";

                values += row + ",";
            }

            // Removes the comma after the last row group.
            values = values.Substring(0, values.Length - 1);

            insert = String.Format(insert, tableName, columns, values);
            return insert;
        }

        /// <summary>
        /// whereCondition is inserted after a single space exactly as given, so it must carry its
        /// own WHERE keyword; the empty default leaves a trailing space. Example: ("t", [a,b],
        /// "WHERE a = 1") gives Select a,b From t WHERE a = 1. columnNames needs at least one entry
        /// for the trailing-comma trim to succeed.
        /// </summary>
        public string GenerateSelectStatement(string tableName, List<string> columnNames, string whereCondition = "")
        {
            if (String.IsNullOrEmpty(tableName))
            {
                return "";
            }

            string select = "Select {0} From {1}{2}";
            string columns = "";

            foreach (var columnName in columnNames)
            {
                columns += columnName + ",";
            }

            columns = columns.Substring(0, columns.Length - 1);
            select = String.Format(select, columns, tableName, " " + whereCondition);

            return select;
        }

        /// <summary>
        /// With no conditions this selects every column. Otherwise it selects only the condition
        /// columns and requires each to equal its quoted value, joined by And; blob-typed entries
        /// stay in the select list but are left out of the filter. Example: {a:1, b:x} gives Select
        /// a,b From t WHERE a = '1' And b = 'x'.
        /// </summary>
        public string GenerateSelectStatement(string tableName, IDictionary<string, DbValue>? conditionValues)
        {
            if (String.IsNullOrEmpty(tableName))
            {
                return "";
            }
            string select = "Select {0} From {1}{2}";

            if (conditionValues == null || conditionValues.Count == 0)
            {
                select = String.Format(select, "*", tableName, "");
                return select;
            }

            string columns = "";
            string whereConditions = "WHERE ";
            foreach (var columnName in conditionValues.Keys)
            {
                columns += columnName + ",";
                if (conditionValues[columnName].DbValueType != DbValueType.BlobValue) // Cannot query by BlobValue
                    whereConditions += columnName + " = '" + conditionValues[columnName].ToString()?.Replace("'", "''") + "' And ";
            }
            columns = columns.Substring(0, columns.Length - 1);
            // Five characters is the length of the trailing " And " after the last condition.
            whereConditions = whereConditions.Substring(0, whereConditions.Length - 5);

            select = String.Format(select, columns, tableName, " " + whereConditions);

            return select;
        }

        /// <summary>
        /// Returns false for an empty path, otherwise whether SQLite opened the file. Options other
        /// than the two known ones fall back to read-write.
        /// </summary>
        public bool OpenConnection(DB_MANAGER_OPTIONS option = DB_MANAGER_OPTIONS.OPEN_READ_WRITE)
        {
            if (String.IsNullOrEmpty(ConnectionString))
            {
                return false;
            }

            int flag = 0;

            switch (option)
            {
                case DB_MANAGER_OPTIONS.OPEN_READ_WRITE:
                    {
                        flag = raw.SQLITE_OPEN_READWRITE;
                        break;
                    }
                case DB_MANAGER_OPTIONS.OPEN_READ_ONLY:
                    {
                        flag = raw.SQLITE_OPEN_READONLY;
                        break;
                    }
                default:
                    {
                        flag = raw.SQLITE_OPEN_READWRITE;
                        break;
                    }
            }

            // Only the parent folder is created here; SQLite creates the file itself. A bare file
            // name has no folder part and opens in the current folder.
            string? folder = Path.GetDirectoryName(ConnectionString);
            if (!String.IsNullOrEmpty(folder) && !Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            // SQLITE_OPEN_CREATE is always added, so a missing file is created. FULLMUTEX keeps
            // SQLite's own connection mutex, since only some methods take the BeginTransaction lock.
            return raw.sqlite3_open_v2(ConnectionString, out _dbHandler, flag | raw.SQLITE_OPEN_CREATE | raw.SQLITE_OPEN_FULLMUTEX, null!) == raw.SQLITE_OK;
        }

        /// <summary>
        /// Already closed counts as success. If sqlite3_close fails, for example while statements
        /// on the connection are still unfinalized, the handle is kept and the manager stays OPEN.
        /// </summary>
        public bool CloseConnection()
        {
            if (_dbHandler == null)
            {
                return true;
            }

            if (raw.sqlite3_close(_dbHandler) == raw.SQLITE_OK)
            {
                _dbHandler.Dispose();
                _dbHandler = null;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds CREATE TABLE IF NOT EXISTS with one "name TYPE," per column followed by each
        /// reference's text, then replaces the final character with the closing parenthesis. The
        /// result comes from hasTable rather than from the execution, so a table that already
        /// existed also yields true. Example: {id: PrimaryKeyValue, n: IntValue} gives CREATE TABLE
        /// IF NOT EXISTS t (id TEXT PRIMARY KEY,n INTEGER).
        /// </summary>
        public bool CreateTable(string tableName, Dictionary<string, DbValueType> columnsWithTypes, IList<DbReference>? foreignKeyReferences = null)
        {
            if (String.IsNullOrEmpty(tableName))
            {
                return false;
            }

            string createSql = String.Format("CREATE TABLE IF NOT EXISTS {0} (", tableName);
            foreach (var kvp in columnsWithTypes)
            {
                createSql += (kvp.Key + " " + SQLiteTypeStringForDbValueType(kvp.Value) + ",");
            }

            if (foreignKeyReferences != null)
            {
                // All serves only as a loop here; the lambda always returns true, so every
                // reference is appended.
                foreignKeyReferences.All(arg =>
                {
                    createSql += arg.ToString();
                    return true;
                });
            }

            createSql = createSql.Substring(0, createSql.Length - 1);
            createSql += ")";

            ExecuteStatement(createSql);

            return hasTable(tableName);
        }

        /// <summary>
        /// Without conditions the statement deletes every row of the table. Conditions on blob
        /// values or with a null native value are skipped; the rest are joined by AND as column =
        /// 'value' with apostrophes doubled.
        /// </summary>
        public string GenerateDeleteStatement(string tableName, IDictionary<string, DbValue>? whereCondition)
        {
            if (String.IsNullOrEmpty(tableName))
            {
                return "";
            }

            string deleteStatement = String.Format("DELETE FROM {0}", tableName);
            if (whereCondition != null && whereCondition.Count > 0)
            {
                deleteStatement += " WHERE ";
                foreach (var columnName in whereCondition.Keys)
                {
                    if (whereCondition[columnName].DbValueType != DbValueType.BlobValue && whereCondition[columnName].nativeValueType != null)
                    {
                        deleteStatement += columnName + " = '" + whereCondition[columnName]?.ToString()?.Replace("'", "''") + "' AND ";
                    }
                }
                // Strips the trailing " AND ", which is five characters.
                deleteStatement = deleteStatement.Substring(0, deleteStatement.Length - 5);
            }

            return deleteStatement;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Maps a DbValueType to the column type written into CREATE TABLE and ALTER TABLE. Dates
        /// are stored as TEXT, and PrimaryKeyValue adds the PRIMARY KEY constraint to a TEXT
        /// column.
        /// </summary>
        private string SQLiteTypeStringForDbValueType(DbValueType dbValueType)
        {
            string columnType = "";
            switch (dbValueType)
            {
                case DbValueType.BlobValue:
                    columnType = "BLOB";
                    break;
                case DbValueType.DateTimeValue:
                    columnType = "TEXT";
                    break;
                case DbValueType.DoubleValue:
                    columnType = "REAL";
                    break;
                case DbValueType.IntValue:
                    columnType = "INTEGER";
                    break;
                case DbValueType.StringValue:
                    columnType = "TEXT";
                    break;
                case DbValueType.PrimaryKeyValue:
                    columnType = "TEXT PRIMARY KEY";
                    break;
                default:
                    columnType = "TEXT";
                    break;
            }

            return columnType;
        }

        /// <summary>
        /// Gives the fallback .NET type for a declared column type, matched case-insensitively. Any
        /// declared type other than the four listed, such as VARCHAR(20), maps to string.
        /// </summary>
        private Type SystemTypeFromSqliteStringType(string type)
        {
            switch (type.ToUpper())
            {
                case "BLOB": return typeof(byte[]);
                case "TEXT": return typeof(string);
                case "REAL": return typeof(double);
                case "INTEGER": return typeof(int);
                default: return typeof(string);
            }
        }

        /// <summary>
        /// Chooses which sqlite3_bind call the insert and update paths use. Dates and primary keys
        /// are bound as text.
        /// </summary>
        private int SQLiteTypeIntForDbValueType(DbValueType dbValueType)
        {
            int columnType = raw.SQLITE_TEXT;
            switch (dbValueType)
            {
                case DbValueType.BlobValue:
                    columnType = raw.SQLITE_BLOB;
                    break;
                case DbValueType.DateTimeValue:
                    columnType = raw.SQLITE_TEXT;
                    break;
                case DbValueType.DoubleValue:
                    columnType = raw.SQLITE_FLOAT;
                    break;
                case DbValueType.IntValue:
                    columnType = raw.SQLITE_INTEGER;
                    break;
                case DbValueType.StringValue:
                    columnType = raw.SQLITE_TEXT;
                    break;
                default:
                    columnType = raw.SQLITE_TEXT; // String
                    break;
            }

            return columnType;
        }

        // Not used
        private DbValueType DbValueTypeForSqliteType(int sqliteType)
        {
            switch (sqliteType)
            {
                case raw.SQLITE_BLOB: return DbValueType.BlobValue;
                case raw.SQLITE_FLOAT: return DbValueType.DoubleValue;
                case raw.SQLITE_INTEGER: return DbValueType.IntValue;
                case raw.SQLITE_TEXT: return DbValueType.StringValue;
                default: return DbValueType.StringValue;
            }
        }

        private DbValueType DbValueTypeForStringSqliteType(string? sqliteType)
        {
            if (String.IsNullOrEmpty(sqliteType))
            {
                return DbValueType.StringValue;
            }

            switch (sqliteType.ToUpper())
            {
                case "TEXT": return DbValueType.StringValue;
                case "BLOB": return DbValueType.BlobValue;
                case "INTEGER": return DbValueType.IntValue;
                case "REAL": return DbValueType.DoubleValue;
                default: return DbValueType.StringValue;
            }
        }

        /// <summary>
        /// Looks up the name in sqlite_master with apostrophes doubled; an empty first-column
        /// result means there is no table of that name.
        /// </summary>
        public bool hasTable(string tableName)
        {
            string sql = String.Format("SELECT name FROM sqlite_master WHERE type='table' AND name='{0}'", tableName?.Replace("'", "''"));

            return !String.IsNullOrEmpty(stringForSql(sql));
        }

        /// <summary>
        /// Returns the text of the first column of the first row and ignores any further rows. An
        /// empty statement, no connection or a prepare failure gives an empty string.
        /// </summary>
        public string stringForSql(string sqlStatement)
        {
            if (String.IsNullOrEmpty(sqlStatement) || _dbHandler == null)
            {
                return "";
            }
            sqlite3_stmt? stmt = null;
            string result = "";
            if (raw.sqlite3_prepare_v2(_dbHandler, sqlStatement, out stmt) == raw.SQLITE_OK)
            {
                raw.sqlite3_step(stmt);
                result = raw.sqlite3_column_text(stmt, 0).utf8_to_string();
                raw.sqlite3_finalize(stmt);
                stmt = null;
            }

            return result;
        }

        /// <summary>
        /// Reads every row into a dictionary keyed by result column name. Read types come from each
        /// column's declared type, so a column declared INTEGER gives an int and one declared REAL
        /// gives a double, while SQL NULL becomes CreateDbValue(null). Names and types are read
        /// once before stepping because they are the same for every row. An empty list is returned
        /// for an empty statement, no connection or a prepare failure.
        /// </summary>
        public IList<IDictionary<string, DbValue>> ArrayDictForSql(string sqlStatement)
        {
            if (String.IsNullOrEmpty(sqlStatement) || _dbHandler == null)
            {
                return new List<IDictionary<string, DbValue>>();
            }

            Dictionary<int, String> colNames = new Dictionary<int, String>();
            Dictionary<int, DbValueType> columnsWithTypes = new Dictionary<int, DbValueType>();

            sqlite3_stmt? stmt = null;
            if (raw.sqlite3_prepare_v2(_dbHandler, sqlStatement, out stmt) != raw.SQLITE_OK)
            {
                return new List<IDictionary<string, DbValue>>();
            }

            int iCols = raw.sqlite3_column_count(stmt);

            for (int i = 0; i < iCols; i++)
            {
                string colName = raw.sqlite3_column_name(stmt, i).utf8_to_string()!;
                colNames[i] = colName;

                string colType = raw.sqlite3_column_decltype(stmt, i).utf8_to_string()!;
                columnsWithTypes[i] = DbValueTypeForStringSqliteType(colType);
            }
            IList<IDictionary<string, DbValue>> rows = new List<IDictionary<string, DbValue>>();
            // Stepping stops at the first result other than SQLITE_ROW, so an error partway
            // through ends the list with the rows read so far.
            while (raw.sqlite3_step(stmt) == raw.SQLITE_ROW)
            {
                IDictionary<string, DbValue> row = new Dictionary<string, DbValue>(iCols);
                for (int i = 0; i < iCols; i++)
                {
                    string colName = colNames[i];
                    object? value = null;
                    if (raw.sqlite3_column_type(stmt, i) == raw.SQLITE_NULL)
                    {
                        value = null;
                    }
                    else
                    {
                        switch (columnsWithTypes[i])
                        {
                            case DbValueType.BlobValue: value = raw.sqlite3_column_blob(stmt, i).ToArray(); break;
                            case DbValueType.DoubleValue: value = raw.sqlite3_column_double(stmt, i); break;
                            case DbValueType.IntValue: value = raw.sqlite3_column_int(stmt, i); break;
                            case DbValueType.StringValue: value = raw.sqlite3_column_text(stmt, i).utf8_to_string(); break;
                            case DbValueType.DateTimeValue: value = raw.sqlite3_column_text(stmt, i).utf8_to_string(); break;
                            case DbValueType.PrimaryKeyValue: value = raw.sqlite3_column_text(stmt, i).utf8_to_string(); break;
                            default: value = raw.sqlite3_column_text(stmt, i).utf8_to_string(); break;
                        }
                    }

                    row[colName] = CreateDbValue(value);
                }
                rows.Add(row);
            }

            // The statement is finalized after the last row, so its native resources are freed
            // before returning.
            raw.sqlite3_finalize(stmt);
            stmt = null;

            return rows;
        }

        /// <summary>
        /// Rows have the same shape as in the other overload, but read types come from the .NET
        /// types stored for tableName in the metadata table rather than from declared types. The
        /// checks run in this order: SQL NULL, byte array, double/float/decimal, the integer types,
        /// string/char, DateTime, then the RowID column or Guid. Anything else, including columns
        /// missing from the metadata and not named RowID, is read as text.
        /// </summary>
        public IList<IDictionary<string, DbValue>> ArrayDictForSql(string tableName, string selectSingleTable)
        {
            if (String.IsNullOrEmpty(selectSingleTable) || _dbHandler == null)
            {
                return new List<IDictionary<string, DbValue>>();
            }

            Dictionary<int, String> colNames = new Dictionary<int, String>();

            sqlite3_stmt? stmt = null;
            if (raw.sqlite3_prepare_v2(_dbHandler, selectSingleTable, out stmt) != raw.SQLITE_OK)
            {
                return new List<IDictionary<string, DbValue>>();
            }

            Dictionary<String, Type> metadata = GetMetaDataForTable(tableName);

            int iCols = raw.sqlite3_column_count(stmt);

            for (int i = 0; i < iCols; i++)
            {
                String colName = raw.sqlite3_column_name(stmt, i).utf8_to_string()!;
                colNames[i] = colName;
            }
            IList<IDictionary<string, DbValue>> rows = new List<IDictionary<string, DbValue>>();
            while (raw.sqlite3_step(stmt) == raw.SQLITE_ROW)
            {
                IDictionary<String, DbValue> row = new Dictionary<String, DbValue>(iCols);
                for (int i = 0; i < iCols; i++)
                {
                    string colName = colNames[i];
                    object? value = null;
                    if (raw.sqlite3_column_type(stmt, i) == raw.SQLITE_NULL)
                    {
                        value = null;
                    }
                    else if (metadata.ContainsKey(colName) && metadata[colName] == typeof(byte[]))
                    {
                        value = raw.sqlite3_column_blob(stmt, i).ToArray();
                    }
                    else
                    {
                        if (metadata.ContainsKey(colName) && (metadata[colName] == typeof(double) || metadata[colName] == typeof(float) || metadata[colName] == typeof(decimal)))
                        {
                            value = raw.sqlite3_column_double(stmt, i);
                        }
                        else if (metadata.ContainsKey(colName) && (metadata[colName] == typeof(int) || metadata[colName] == typeof(short) || metadata[colName] == typeof(long)))
                        {
                            // long is read through sqlite3_column_int64, so values past 32 bits
                            // are kept; int and short through sqlite3_column_int.
                            value = metadata[colName] == typeof(long) ? (object)raw.sqlite3_column_int64(stmt, i) : raw.sqlite3_column_int(stmt, i);
                        }
                        else if (metadata.ContainsKey(colName) && (metadata[colName] == typeof(string) || metadata[colName] == typeof(char)))
                        {
                            value = raw.sqlite3_column_text(stmt, i).utf8_to_string();
                        }
                        else if (metadata.ContainsKey(colName) && metadata[colName] == typeof(DateTime))
                        {
                            // Text that DateTime.TryParse cannot read leaves date at its default,
                            // DateTime.MinValue, instead of throwing.
                            string dateTime = raw.sqlite3_column_text(stmt, i).utf8_to_string()!;
                            DateTime date;
                            DateTime.TryParse(dateTime, out date);
                            value = date;
                        }
                        else if (colName == DbManager.RowID || (metadata.ContainsKey(colName) && metadata[colName] == typeof(Guid)))
                        {
                            // Guid.Parse throws on text that is not a GUID, so RowID columns must
                            // hold GUID strings.
                            value = Guid.Parse(raw.sqlite3_column_text(stmt, i).utf8_to_string()!);
                        }
                        else
                        {
                            value = raw.sqlite3_column_text(stmt, i).utf8_to_string();
                        }
                    }

                    row[colName] = CreateDbValue(value);
                }

                rows.Add(row);
            }

            raw.sqlite3_finalize(stmt);
            stmt = null;

            return rows;
        }

        /// <summary>
        /// Returns the first column of the first row as a 32-bit int, for example the count from
        /// SELECT COUNT(*). A result of -1 means an empty statement, no connection or a prepare
        /// failure.
        /// </summary>
        public int intForSql(string sqlStatement)
        {
            if (String.IsNullOrEmpty(sqlStatement) || _dbHandler == null)
            {
                return -1;
            }
            sqlite3_stmt? stmt = null;
            int result = -1;
            if (raw.sqlite3_prepare_v2(_dbHandler, sqlStatement, out stmt) == raw.SQLITE_OK)
            {
                raw.sqlite3_step(stmt);
                result = raw.sqlite3_column_int(stmt, 0);
                raw.sqlite3_finalize(stmt);
                stmt = null;
            }

            return result;
        }

        /// <summary>
        /// Collects the first column of every row as text; other columns are ignored.
        /// </summary>
        public IList<String> stringArrayForSql(string sqlStatement)
        {
            if (String.IsNullOrEmpty(sqlStatement) || _dbHandler == null)
            {
                return new List<string>();
            }
            List<String> result = new List<string>();
            sqlite3_stmt? stmt = null;
            if (raw.sqlite3_prepare_v2(_dbHandler, sqlStatement, out stmt) == raw.SQLITE_OK)
            {
                while (raw.sqlite3_step(stmt) == raw.SQLITE_ROW)
                {
                    result.Add(raw.sqlite3_column_text(stmt, 0).utf8_to_string()!);
                }
                raw.sqlite3_finalize(stmt);
                stmt = null;
            }

            return result;
        }

        /// <summary>
        /// Returns 0 unless the table, connection, conditions and new values are all present. The
        /// SET list uses ? markers in sorted column order, and the bind loop walks the same sorted
        /// keys, so marker n receives the nth column: updating {b, a} gives SET a = ?,b = ? with a
        /// bound to 1 and b to 2. Condition values are inlined as quoted text rather than bound.
        /// Success returns the changed-row count; any failure releases the lock and returns 0.
        /// </summary>
        public int GenerateAndExecuteUpdateStatement(string tableName, IDictionary<string, DbValue> columnsToUpdate, IDictionary<string, DbValue> whereCondition)
        {
            if (String.IsNullOrEmpty(tableName) || _dbHandler == null || whereCondition == null || whereCondition.Count == 0 || columnsToUpdate == null || columnsToUpdate.Count == 0)
            {
                return 0;
            }

            string update = "UPDATE " + tableName + " SET {0} WHERE {1}";
            string columns = "";
            SortedDictionary<string, DbValue> columnValuePairs = new SortedDictionary<string, DbValue>();

            foreach (var kvp in columnsToUpdate)
            {
                // Only the keys matter here; the sorted copy fixes the order shared by the SET
                // list and the binding loop.
                columnValuePairs[kvp.Key] = CreateDbValue("?");
            }


            foreach (var kvp in columnValuePairs)
            {
                columns += kvp.Key + " = ?,";
            }
            columns = columns.Substring(0, columns.Length - 1);

            string where = "";
            foreach (var kvp in whereCondition)
            {
                if (kvp.Value.DbValueType != DbValueType.BlobValue) // Cannot query by BlobValue
                    where += kvp.Key + " = '" + kvp.Value?.ToString()?.Replace("'", "''") + "' AND ";
            }
            where = where.Substring(0, where.Length - 5);

            update = String.Format(update, columns, where);

            BeginTransaction();
            sqlite3_stmt? stmt = null;
            if (raw.sqlite3_prepare_v2(_dbHandler, update, out stmt) != raw.SQLITE_OK)
            {
                Rollback();
                return 0;
            }

            // SQLite parameter indexes start at 1.
            int ordinal = 1;
            foreach (var kvp in columnValuePairs)
            {
                DbValue value = columnsToUpdate[kvp.Key];
                // For blob, double and int types the native value is cast directly, so it must
                // hold exactly a byte array, double or int. All other DbValueTypes are bound as
                // their text.
                switch (SQLiteTypeIntForDbValueType(value.DbValueType))
                {

                    case raw.SQLITE_TEXT:
                        raw.sqlite3_bind_text(stmt, ordinal, value.ToString());
                        break;
                    case raw.SQLITE_BLOB:
                        raw.sqlite3_bind_blob(stmt, ordinal, (byte[])value.nativeValueType!);
                        break;
                    case raw.SQLITE_FLOAT:
                        raw.sqlite3_bind_double(stmt, ordinal, (double)value.nativeValueType!);
                        break;
                    case raw.SQLITE_INTEGER:
                        raw.sqlite3_bind_int(stmt, ordinal, (int)value.nativeValueType!);
                        break;
                    default:
                        raw.sqlite3_bind_text(stmt, ordinal, value.ToString());
                        break;
                }
                ordinal++;
            }
            // A single step is expected to finish the statement; any result but SQLITE_DONE counts
            // as failure once the statement is finalized.
            if (raw.sqlite3_step(stmt) != raw.SQLITE_DONE)
            {
                raw.sqlite3_finalize(stmt);
                Rollback();
                return 0;
            }
            raw.sqlite3_finalize(stmt);
            stmt = null;
            // Read before Commit, while the lock still keeps other locked statements on this
            // connection waiting.
            int changes = raw.sqlite3_changes(_dbHandler);
            Commit();

            return changes;
        }

        /// <summary>
        /// Returns 0 for missing input or any failure, otherwise the changed-row count. Column
        /// names are copied into a SortedDictionary holding "?" values, and GenerateInsertStatement
        /// is called without apostrophes so those values stay unquoted parameter markers; for {b,
        /// a} the text is INSERT INTO t (a,b) VALUES (?,?). The bind loop then walks the same
        /// sorted keys and takes each real value from columnValuePairs.
        /// </summary>
        public int GenerateAndExecuteInsertStatement(string tableName, IDictionary<string, DbValue> columnValuePairs)
        {
            if (String.IsNullOrEmpty(tableName) || _dbHandler == null || columnValuePairs == null || columnValuePairs.Count == 0)
            {
                return 0;
            }

            SortedDictionary<string, DbValue> cvp = new SortedDictionary<string, DbValue>();
            foreach (var kvp in columnValuePairs)
            {
                cvp[kvp.Key] = CreateDbValue("?");
            }

            string insert = GenerateInsertStatement(tableName, cvp, false);
            BeginTransaction();
            sqlite3_stmt? stmt = null;
            if (raw.sqlite3_prepare_v2(_dbHandler, insert, out stmt) != raw.SQLITE_OK)
            {
                Rollback();
                return 0;
            }

            int ordinal = 1;
            foreach (string columnName in cvp.Keys)
            {
                DbValue value = columnValuePairs[columnName];
                switch (SQLiteTypeIntForDbValueType(value.DbValueType))
                {

                    case raw.SQLITE_TEXT:
                        raw.sqlite3_bind_text(stmt, ordinal, value.ToString());
                        break;
                    case raw.SQLITE_BLOB:
                        raw.sqlite3_bind_blob(stmt, ordinal, (byte[])value.nativeValueType!);
                        break;
                    case raw.SQLITE_FLOAT:
                        raw.sqlite3_bind_double(stmt, ordinal, (double)value.nativeValueType!);
                        break;
                    case raw.SQLITE_INTEGER:
                        raw.sqlite3_bind_int(stmt, ordinal, (int)value.nativeValueType!);
                        break;
                    default:
                        raw.sqlite3_bind_text(stmt, ordinal, value.ToString());
                        break;
                }
                ordinal++;
            }
            if (raw.sqlite3_step(stmt) != raw.SQLITE_DONE)
            {
                raw.sqlite3_finalize(stmt);
                Rollback();
                return 0;
            }
            raw.sqlite3_finalize(stmt);
            stmt = null;
            int changes = raw.sqlite3_changes(_dbHandler);
            Commit();

            return changes;
        }

        public List<string> GetPrimaryColumnNamesForTable(string tableName)
        {
            var result = new List<string>();

            string pragmaSql = String.Format("pragma table_info('{0}')", tableName?.Replace("'", "''"));
            var metadata = ArrayDictForSql(pragmaSql);

            foreach (var col in metadata)
            {
                // table_info's pk is 0 for ordinary columns and the 1-based position within the
                // primary key for key columns. Pragma columns have no declared type, so it comes
                // back as text.
                if (Convert.ToInt32(col["pk"].nativeValueType) > 0)
                {
                    result.Add(col["name"].ToString()!);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the cid of each key column, in the same order as the names from
        /// GetPrimaryColumnNamesForTable.
        /// </summary>
        public List<int> GetPrimaryColumnIndexesforTable(string tableName)
        {
            var result = new List<int>();

            string pragmaSql = String.Format("pragma table_info('{0}')", tableName?.Replace("'", "''"));
            var metadata = ArrayDictForSql(pragmaSql);

            foreach (var col in metadata)
            {
                if (Convert.ToInt32(col["pk"].nativeValueType) > 0)
                {
                    // cid is the column's 0-based position in the table, read back as text like pk.
                    result.Add(Convert.ToInt32(col["cid"].nativeValueType));
                }
            }
            return result;
        }

        /// <summary>
        /// Drops the table if it exists, so a missing table also returns true. False comes only
        /// from an empty name, no connection or an SQLite error.
        /// </summary>
        public bool DeleteTable(string tableName)
        {
            if (String.IsNullOrEmpty(tableName) || _dbHandler == null)
            {
                return false;
            }

            string dropTable = String.Format("DROP TABLE IF EXISTS {0}", tableName);

            if (raw.sqlite3_exec(_dbHandler, dropTable) == raw.SQLITE_OK)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Starts from each column's declared type mapped through SystemTypeFromSqliteStringType,
        /// then replaces it with the type recorded in the metadata table when there is one.
        /// Example: a column declared TEXT gives string, but if the metadata lists System.DateTime
        /// for it the result is DateTime.
        /// </summary>
        public IDictionary<string, Type> GetColumnsWithTypeForTable(string tableName)
        {
            var metadataResult = new Dictionary<string, Type>();

            if (String.IsNullOrEmpty(tableName) || _dbHandler == null)
            {
                return metadataResult;
            }

            var dataTypes = GetMetaDataForTable(tableName);

            string pragmaSql = String.Format("pragma table_info('{0}')", tableName.Replace("'", "''"));
            var metadata = ArrayDictForSql(pragmaSql);

            foreach (var col in metadata)
            {
                string colName = col["name"].ToString()!;
                Type colType = SystemTypeFromSqliteStringType(col["type"].ToString()!);
                if (dataTypes.ContainsKey(colName))
                {
                    colType = dataTypes[colName];
                }

                metadataResult[colName] = colType;
            }

            return metadataResult;
        }

        /// <summary>
        /// Returns null without a table name or pair list. All stops at the first pair for which
        /// AddColumnReference returns false, so later pairs are not added; the reference is
        /// returned in either case.
        /// </summary>
        public DbReference? CreateDbReference(string referenceTable, ACTION action, ACTIONTYPE actionType, IList<Tuple<string, string>> references)
        {
            if (String.IsNullOrEmpty(referenceTable) || references == null)
            {
                return null;
            }

            SQLiteReference reference = new SQLiteReference(referenceTable, action, actionType);
            references.All(arg =>
            {
                return reference.AddColumnReference(arg.Item1, arg.Item2);
            });

            return reference;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Maps the column names of tableName to the Type resolved from the DataType text stored in
        /// the metadata table. Result columns are found by name, so their order in the query does
        /// not matter. A type name that Type.GetType cannot resolve is stored as null, which
        /// matches none of the type checks in ArrayDictForSql. When a column appears in several
        /// rows, the last row wins.
        /// </summary>
        private Dictionary<string, Type> GetMetaDataForTable(string tableName)
        {
            if (String.IsNullOrEmpty(tableName))
            {
                return new Dictionary<String, Type>();
            }

            string getMetaData = String.Format("Select ColumnName, DataType from {0} Where Tablename = '{1}'", _metaDataTableName, tableName.Replace("'", "''"));

            sqlite3_stmt? stmt = null;

            if (raw.sqlite3_prepare_v2(_dbHandler, getMetaData, out stmt) != raw.SQLITE_OK)
            {
                return new Dictionary<String, Type>();
            }

            int iCols = raw.sqlite3_column_count(stmt);
            Dictionary<int, String> colNames = new Dictionary<int, String>();
            for (int i = 0; i < iCols; i++)
            {
                String colName = raw.sqlite3_column_name(stmt, i).utf8_to_string()!;
                colNames[i] = colName;
            }

            Dictionary<String, Type> rows = new Dictionary<String, Type>();
            while (raw.sqlite3_step(stmt) == raw.SQLITE_ROW)
            {
                String columnName = "";
                Type? dataTypeName = null;
                for (int i = 0; i < iCols; i++)
                {
                    string colName = colNames[i];
                    if (colName == "DataType")
                    {
                        dataTypeName = Type.GetType(raw.sqlite3_column_text(stmt, i).utf8_to_string()!);
                    }
                    else if (colName == "ColumnName")
                    {
                        columnName = raw.sqlite3_column_text(stmt, i).utf8_to_string()!;
                    }
                }

                rows[columnName] = dataTypeName!;
            }

            raw.sqlite3_finalize(stmt);
            stmt = null;

            return rows;
        }

        /// <summary>
        /// Success means the ALTER TABLE ran without error, so ExecuteStatement returned a count
        /// rather than -1.
        /// </summary>
        public bool AddColumn(string tableName, KeyValuePair<string, DbValueType> addColumn)
        {
            if (String.IsNullOrEmpty(tableName))
            {
                return false;
            }

            string sql = $"ALTER TABLE {tableName} ADD COLUMN {addColumn.Key} {SQLiteTypeStringForDbValueType(addColumn.Value)}";
            return ExecuteStatement(sql) >= 0;
        }

        public bool DeleteColumn(string tableName, KeyValuePair<string, DbValueType> deleteColumn)
        {
            return false;
        }

        public bool UpdateColumn(string tableName, KeyValuePair<string, DbValueType> updateColumn)
        {
            return false;
        }

        /// <summary>
        /// Takes a monitor on the connection handle, which is re-entrant on the same thread. Every
        /// caller pairs it with exactly one Rollback or Commit on each path so the lock is
        /// released. The handle must be non-null here.
        /// </summary>
        private void BeginTransaction()
        {
            Monitor.Enter(_dbHandler!);
        }

        /// <summary>
        /// Releases the monitor taken by BeginTransaction, exactly as Commit does; no SQL is
        /// issued.
        /// </summary>
        private void Rollback()
        {
            Monitor.Exit(_dbHandler!);
        }

        private void Commit()
        {
            Monitor.Exit(_dbHandler!);
        }

        #endregion
    }
}
