/*
 * Schema step from version 3 to 4. For each channel row whose Priority reads as 0, Priority is set
 * to that row's Action value, and nonzero priorities stay untouched. Rows are listed by ID first,
 * then each is read and updated on its own.
 */
using Torvitec.App.Core.Exceptions;
using HAL.DbManager.Interfaces;
using Torvitec.App.Core.Models;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Models.Persistance;
using Torvitec.Core;
using System;
using System.Linq;

namespace Torvitec.BleApp.Core.Migration.Migrators
{
    public class DbMigrator3To4 : BaseDbMigrator
    {
        private IDbManager _dbManager;

        public DbMigrator3To4() : base(3, 4)
        {
        }

        public override void TryMigrate(IDbManager dbManager)
        {
            Guard.NotNull(dbManager, nameof(dbManager));
            _dbManager = dbManager;
            SetChannelPriorityToDefault<PersistableChannel>("Priority");
        }

        private void SetChannelPriorityToDefault<T>(string columnName, string rowId = null)
        {
            // Only the channel type is handled, so any other type argument makes this method do
            // nothing.
            if (typeof(T) == typeof(PersistableChannel))
            {
                var sqlMultipleRows = $"Select RowID from {typeof(T).Name}";
                var dictionaryMultipleRows = _dbManager.ArrayDictForSql(sqlMultipleRows);
                foreach (var row in dictionaryMultipleRows)
                {
                    // The first value of each row is its RowID, since the select names only that
                    // column. Quotes are doubled for use inside the string literal.
                    var rowIdPriority = row.Values.FirstOrDefault().ToString().Replace("'", "''");

                    // Example: a row with Priority 0 and Action 2 gets Priority written as '2'.
                    if (_dbManager.intForSql($"Select {"Priority"} from {typeof(T).Name} where RowId = '{rowIdPriority}'") == 0)
                    {
                        var action = _dbManager.intForSql($"Select {"Action"} from {typeof(T).Name} where RowId = '{rowIdPriority}'");
                        string sqlStatement =
                            $"Update {typeof(T).Name} Set {columnName} = '{action}' where RowId = '{rowIdPriority}'";
                        Execute(sqlStatement);
                    }
                }
            }
        }

        private void Execute(string sql)
        {
            var affectedRows = _dbManager.ExecuteStatement(sql);
            if (affectedRows < 0)
            {
                throw new MigrationException($"Failed to execute statement {sql}");
            }
        }
    }
}
