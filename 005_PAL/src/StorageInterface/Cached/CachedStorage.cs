/*
 * Holds each table's schema in _tables and its rows in _records, both keyed by table name;
 * CreateTable fills both entries and DeleteTable removes both. Rows are found through Matching,
 * which takes a pattern record and compares only its non-null columns by ValueEquals, so
 * UpdateRecord and DeleteRecord act on every row that fits, not on one. GetRecord and UpdateRecord
 * return the result of Copy on stored rows. No RowID value is generated here; rows carry whatever
 * callers set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PAL.StorageInterface.Interfaces;
using PAL.StorageInterface.SQLite;

namespace PAL.StorageInterface.Cached
{
    /// <summary>
    /// Keeps tables and records in memory only. Like the SQLite storage, every table gets a RowID
    /// column, and a record matches a stored one when all its non-null values are equal.
    /// </summary>
    public class CachedStorage : Storage
    {
        private readonly Dictionary<string, StorageTable> _tables = new Dictionary<string, StorageTable>();
        private readonly Dictionary<string, List<SQLiteStorageRecord>> _records = new Dictionary<string, List<SQLiteStorageRecord>>();

        public override string StorageOptions => "";

        public override StorageType StorageType => StorageType.MEMORY;

        public override bool CreateTable(string name, IDictionary<string, Type> recordFields, IList<StorageReference> references = null)
        {
            // An empty, null or already used name is refused rather than replacing the existing
            // table and its rows.
            if (string.IsNullOrEmpty(name) || _tables.ContainsKey(name))
            {
                return false;
            }
            // The caller's field map is copied before RowID is added, so it stays unchanged; a
            // RowID column given by the caller is overwritten with type string.
            var fields = new Dictionary<string, Type>(recordFields);
            fields[RowIdColumn] = typeof(string);
            _tables[name] = new StorageTable(name, fields);
            _records[name] = new List<SQLiteStorageRecord>();
            return true;
        }

        /// <summary>
        /// Adds the columns the table lacks; true when at least one was added.
        /// </summary>
        public override bool UpdateTable(string name, IDictionary<string, Type> recordFields, IList<StorageReference> references = null)
        {
            if (string.IsNullOrEmpty(name) || !_tables.TryGetValue(name, out var table))
            {
                return false;
            }
            bool added = false;
            // Only columns the table lacks are added; a listed column whose type differs keeps its
            // stored type. When every field already exists the result is false.
            foreach (var field in recordFields.Where(f => !table.HasKey(f.Key)))
            {
                table.Fields[field.Key] = field.Value;
                added = true;
            }
            return added;
        }

        public override StorageTable GetTable(string tableName)
        {
            // An unknown or null name yields a fresh table object that is not registered, so
            // HasTable still returns false for that name.
            return tableName != null && _tables.TryGetValue(tableName, out var table) ? table : new StorageTable(tableName, null);
        }

        public override StorageTable[] GetTables() => _tables.Values.ToArray();

        public override bool HasTable(string name) => name != null && _tables.ContainsKey(name);

        public override bool TruncateTable(StorageTable table)
        {
            // Also false for a table that is already empty, so true means rows were actually
            // removed.
            if (table == null || !_records.TryGetValue(table.Name, out var rows) || rows.Count == 0)
            {
                return false;
            }
            rows.Clear();
            return true;
        }

        public override bool DeleteTable(StorageTable table)
        {
            return table != null && _records.Remove(table.Name) && _tables.Remove(table.Name);
        }

        public override bool HasRowId(string tableName, Guid rowId)
        {
            // A row matches when its RowID's invariant text equals the Guid's, e.g. a stored
            // string in the Guid's default hyphenated form.
            return tableName != null && _records.TryGetValue(tableName, out var rows)
                && rows.Any(r => ValueEquals(r.Get<object>(RowIdColumn), rowId));
        }

        public override StorageRecord CreateRecord(StorageTable table) => new SQLiteStorageRecord(table);

        public override StorageRecord[] GetRecord(string tableName, StorageFilter filter = null)
        {
            if (tableName == null || !_records.TryGetValue(tableName, out var rows))
            {
                return new StorageRecord[0];
            }
            // A null filter returns all rows; an unknown table gives an empty array instead of
            // failing.
            return rows.Where(r => filter == null || filter.Execute(r)).Select(r => (StorageRecord)r.Copy()).ToArray();
        }

        /// <summary>
        /// Writes the non-null values of newRecord into the rows matching oldRecord, or stores
        /// newRecord as a new row when none matches.
        /// </summary>
        public override StorageRecord UpdateRecord(StorageRecord oldRecord, StorageRecord newRecord)
        {
            if (oldRecord == null || newRecord == null || !_records.TryGetValue(newRecord.Table.Name, out var rows))
            {
                // With an unknown table the record is handed back as given and nothing is stored.
                return newRecord;
            }
            // Listed before rows.Add below, since adding to a List while its query is still
            // enumerating would throw.
            var matches = Matching(oldRecord).ToList();
            // Example: pattern {Name="a"} against rows Name "a" and "b" updates only the first;
            // with no match a new row is added and takes newRecord's values. A pattern with no
            // non-null values matches every row.
            if (matches.Count == 0)
            {
                var row = new SQLiteStorageRecord(_tables[newRecord.Table.Name]);
                matches.Add(row);
                rows.Add(row);
            }
            foreach (var row in matches)
            {
                foreach (var key in row.Table.GetKeys())
                {
                    var value = newRecord.Get<object>(key);
                    // Null values in newRecord leave the column as it was, so an update cannot
                    // clear a column.
                    if (value != null)
                    {
                        row.Set(key, value);
                    }
                }
            }
            // With several matches only the first is returned, though all were updated.
            return matches[0].Copy();
        }

        public override bool DeleteRecord(StorageRecord record)
        {
            if (record == null || !_records.TryGetValue(record.Table.Name, out var rows))
            {
                return false;
            }
            // Listed first so RemoveAll doesn't change the list the query is reading; a pattern
            // holding only nulls removes every row.
            var matches = Matching(record).ToList();
            rows.RemoveAll(matches.Contains);
            return matches.Count > 0;
        }

        /// <summary>
        /// Nothing to write: the data lives in memory only.
        /// </summary>
        public override void Flush()
        {
        }

        /// <summary>
        /// Nothing to index in memory.
        /// </summary>
        public override void CreateIndex(string indexName, string tableName, IList<string> columns)
        {
        }

        private IEnumerable<SQLiteStorageRecord> Matching(StorageRecord record)
        {
            // Pattern columns holding null are left out, so they match any stored value.
            var keys = record.Table.GetKeys().Where(k => record.Get<object>(k) != null).ToList();
            // The query is deferred and reads the live row list; the indexer throws for an unknown
            // table, so callers check the name first.
            return _records[record.Table.Name].Where(r => keys.All(k => ValueEquals(r.Get<object>(k), record.Get<object>(k))));
        }

        /// <summary>
        /// Byte arrays compare by content, everything else by its invariant text, so a Guid
        /// matches its string form as it does in the SQLite storage.
        /// </summary>
        private static bool ValueEquals(object a, object b)
        {
            if (a is byte[] x && b is byte[] y)
            {
                return x.SequenceEqual(y);
            }
            // A null on either side never matches, even null against null, so a row lacking the
            // column never equals; 5 and "5" do match.
            return a != null && b != null && Convert.ToString(a, CultureInfo.InvariantCulture) == Convert.ToString(b, CultureInfo.InvariantCulture);
        }
    }
}
