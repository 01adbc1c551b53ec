/*
 * An IDbManager that does nothing: every member returns a fixed value without touching any
 * database. DbManager.CreateDbManager returns it for MySQL and unknown types, so those callers get
 * a working object instead of an exception. Queries return new empty collections, statement
 * methods return 0 or an empty string, and schema changes return false. Several members are
 * explicit interface implementations, reachable only through an IDbManager reference.
 */
using System;
using System.Collections.Generic;

namespace HAL.DbManager.Interfaces
{
    public class EmptyDbManager : IDbManager
    {
        /// <summary>
        /// An empty connection string and a CLOSED state, since no connection is ever made.
        /// </summary>
        string IDbManager.ConnectionString => "";

        ConnectionState IDbManager.ConnectionState => ConnectionState.CLOSED;

        public bool AddColumn(string tableName, KeyValuePair<string, DbValueType> addColumn)
        {
            return false;
        }

        public IList<IDictionary<string, DbValue>> ArrayDictForSql(string sqlStatement)
        {
            return new List<IDictionary<string, DbValue>>();
        }

        public IList<IDictionary<string, DbValue>> ArrayDictForSql(string tableName, string selectSingleTable)
        {
            return new List<IDictionary<string, DbValue>>();
        }

        /// <summary>
        /// Returns null, so callers must handle the case where no reference is created.
        /// </summary>
        public DbReference? CreateDbReference(string referenceTable, ACTION action, ACTIONTYPE actionType, IList<Tuple<string, string>> references)
        {
            return null;
        }

        /// <summary>
        /// Closing reports success even though nothing was open, while OpenConnection always
        /// reports failure.
        /// </summary>
        bool IDbManager.CloseConnection()
        {
            return true;
        }

        /// <summary>
        /// Whatever the input, the result is an EmptyDbValue built from an empty string.
        /// </summary>
        DbValue IDbManager.CreateDbValue(object value)
        {
            return new EmptyDbValue("");
        }

        bool IDbManager.CreateTable(string tableName, Dictionary<string, DbValueType> columnsWithTypes, IList<DbReference>? foreignKeyReferences)
        {
            return false;
        }

        public bool DeleteColumn(string tableName, KeyValuePair<string, DbValueType> deleteColumn)
        {
            return false;
        }

        public bool DeleteTable(string tableName)
        {
            return false;
        }

        /// <summary>
        /// Reports 0 affected rows, the same as both Generate-and-Execute methods.
        /// </summary>
        int IDbManager.ExecuteStatement(string sqlStatement)
        {
            return 0;
        }

        public int GenerateAndExecuteInsertStatement(string tableName, IDictionary<string, DbValue> columnValuePairs)
        {
            return 0;
        }

        public int GenerateAndExecuteUpdateStatement(string tableName, IDictionary<string, DbValue> columnsToUpdate, IDictionary<string, DbValue> whereCondition)
        {
            return 0;
        }

        string IDbManager.GenerateDeleteStatement(string tableName, IDictionary<string, DbValue> whereCondition)
        {
            return "";
        }

        public string GenerateInsertStatement(string tableName, IDictionary<string, DbValue> columnValuePairs, bool withApostrophe)
        {
            return "";
        }

        string IDbManager.GenerateSelectStatement(string tableName, List<string> columnNames, string whereCondition)
        {
            return "";
        }

        public string GenerateSelectStatement(string tableName, IDictionary<string, DbValue> conditionValues)
        {
            return "";
        }

        string IDbManager.GenerateUnionInsertStatement(string tableName, List<SortedDictionary<string, DbValue>> rowsToInsert)
        {
            return "";
        }

        /// <summary>
        /// A new empty dictionary is made on each call, so anything a caller adds does not carry
        /// over to later calls.
        /// </summary>
        public IDictionary<string, System.Type> GetColumnsWithTypeForTable(string tableName)
        {
            return new Dictionary<string, Type>();
        }

        public List<int> GetPrimaryColumnIndexesforTable(string tableName)
        {
            return new List<int>();
        }

        public List<string> GetPrimaryColumnNamesForTable(string tableName)
        {
            return new List<string>();
        }

        /// <summary>
        /// Returns -1, unlike the statement methods, which return 0.
        /// </summary>
        public int intForSql(string sqlStatement)
        {
            return -1;
        }

        /// <summary>
        /// No table ever exists, so checks made before creating a table will always take the
        /// missing branch.
        /// </summary>
        bool IDbManager.hasTable(string tableName)
        {
            return false;
        }

        bool IDbManager.OpenConnection(DB_MANAGER_OPTIONS option)
        {
            return false;
        }

        public IList<string> stringArrayForSql(string sqlStatement)
        {
            return new List<string>();
        }

        public string stringForSql(string sqlStatement)
        {
            return "";
        }

        public bool UpdateColumn(string tableName, KeyValuePair<string, DbValueType> updateColumn)
        {
            return false;
        }
    }
}
