using System;
using System.Collections.Generic;

namespace PAL.StorageInterface.Interfaces
{
    /// <summary>
    /// A reference of a new table to another table: a foreign key from this table's RowID to the
    /// RowID of <see cref="ReferenceTable"/>, by default deleted with the referenced row.
    /// </summary>
    public class StorageReference
    {
        public string ReferenceTable { get; private set; }
        public ONACTION Action { get; private set; }
        public ONACTIONTYPE ActionType { get; private set; }

        public StorageReference(string referenceTable, ONACTION action = ONACTION.DELETE, ONACTIONTYPE actionType = ONACTIONTYPE.CASCADE)
        {
            ReferenceTable = referenceTable;
            Action = action;
            ActionType = actionType;
        }

        /// <summary>
        /// Pairs of local column and column of the reference table.
        /// </summary>
        public IList<Tuple<string, string>> ExportReferenceFields()
        {
            return new List<Tuple<string, string>> { Tuple.Create(Storage.RowIdColumn, Storage.RowIdColumn) };
        }
    }
}
