/*
 * Schema step from version 1 to 2. It fills missing InternalId values with Guid.Empty in two
 * appliance tables, using each persistable type's name as its table name. Statements run through
 * Execute, which turns a negative affected-row count into MigrationException. That exception stops
 * MigrationManager before it records version 2.
 */
using Torvitec.App.Core.Exceptions;
using HAL.DbManager.Interfaces;
using Torvitec.App.Core.Models;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Models.Persistance;
using Torvitec.Core;
using System;

namespace Torvitec.BleApp.Core.Migration.Migrators
{
    public class DbMigrator1To2 : BaseDbMigrator
    {
        /// <summary>
        /// Set at the start of TryMigrate and read by Execute, so the private helpers work only
        /// after TryMigrate has stored it.
        /// </summary>
        private IDbManager _dbManager;

        public DbMigrator1To2() : base(1, 2)
        {
        }

        public override void TryMigrate(IDbManager dbManager)
        {
            Guard.NotNull(dbManager, nameof(dbManager));
            _dbManager = dbManager;
            // If the first table's statement throws, the second table is not updated.
            SetInternalIdEmpty<PersistableHetsbtAppliance>();
            SetInternalIdEmpty<PersistableSupraMatic4Appliance>();
        }

        private void SetInternalIdEmpty<T>()
        {
            // Only rows where InternalId is null are changed, so rows that already hold a value
            // keep it, and a second run has nothing to update.
            Execute(
                $"update `{typeof(T).Name}` set `InternalId`='{Guid.Empty}' where `InternalId` is null");
        }

        private void DropIsMockField<T>()
        {
            var tableName = typeof(T).Name;
            var tempTableName = tableName + "_new";

            if (typeof(T) == typeof(PersistableSupraMatic4Appliance) ||
                typeof(T) == typeof(PersistableRollmatic2Appliance))
            {
                Execute(
                    $"create table`{tempTableName}` (RowID TEXT PRIMARY KEY, InternalId TEXT, Name TEXT, LatestProximityTimestamp TEXT, SendNotifications INTEGER, VibrateOnNotification INTEGER, DiagnosticsDataSet TEXT, SoftwareVersionControlUnit TEXT, SoftwareVersionDisplay TEXT, ProductClass INTEGER, ProductId INTEGER, Position INTEGER)");
                Execute(
                    $"insert into `{tempTableName}` select `RowID`, `InternalId`, `Name`, `LatestProximityTimestamp`, `SendNotifications`, `VibrateOnNotification`, `DiagnosticsDataSet`, `SoftwareVersionControlUnit`, `SoftwareVersionDisplay`, `ProductClass`, `ProductId`, `Position` from `{tableName}`");
            }
            else
            {
                Execute(
                    $"create table`{tempTableName}` (RowID TEXT PRIMARY KEY, InternalId TEXT, Name TEXT, LatestProximityTimestamp TEXT, SendNotifications INTEGER, VibrateOnNotification INTEGER, SoftwareVersion TEXT, ProductClass INTEGER, ProductId INTEGER, Position INTEGER)");
                Execute(
                    $"insert into `{tempTableName}` select `RowID`, `InternalId`, `Name`, `LatestProximityTimestamp`, `SendNotifications`, `VibrateOnNotification`, `SoftwareVersion` , `ProductClass`, `ProductId`, `Position` from `{tableName}`");
            }

            Execute($"drop table `{tableName}`");
            Execute($"alter table `{tempTableName}` rename to `{tableName}`");
        }

        private void Execute(string sql)
        {
            var affectedRows = _dbManager.ExecuteStatement(sql);
            // Zero affected rows is not a failure, for example an update that finds no null
            // InternalId. Only a negative count throws.
            if (affectedRows < 0)
            {
                throw new MigrationException($"Failed to execute statement {sql}");
            }
        }
    }
}
