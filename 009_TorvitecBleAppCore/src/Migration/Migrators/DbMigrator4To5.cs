/*
 * Schema step from version 4 to 5. It writes a fresh Guid.NewGuid value into AppInstallationId of
 * the common data row, which is picked by PersistableCommonData.CommonDataRowId.
 */
using System;
using HAL.DbManager.Interfaces;
using Torvitec.App.Core.Models;
using Torvitec.BleApp.Core.Models.Persistance;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Migration.Migrators
{
    public class DbMigrator4To5 : BaseDbMigrator
    {
        private IDbManager _dbManager;

        public DbMigrator4To5() : base(4, 5)
        {
        }

        public override void TryMigrate(IDbManager dbManager)
        {
            Guard.NotNull(dbManager, nameof(dbManager));
            _dbManager = dbManager;

            var sqlStatement =
                $"Update {nameof(PersistableCommonData)} Set {nameof(PersistableCommonData.AppInstallationId)} = '{Guid.NewGuid()}' where RowId = '{PersistableCommonData.CommonDataRowId}'";

            _dbManager.ExecuteStatement(sqlStatement);
        }
    }
}
