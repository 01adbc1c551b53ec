/*
 * Moves the database from version 5 to 6 by giving appliance rows without a position a running
 * position number. TryMigrate stores the manager and then walks three appliance tables in a fixed
 * order. The shared counter is never reset, so numbering continues from one table into the next.
 * Each update runs through Execute, which throws MigrationException on a negative result.
 */
using Torvitec.App.Core.Exceptions;
using System.Collections.Generic;

using HAL.DbManager.Interfaces;

using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Models.Persistance;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Migration.Migrators
{
	public class DbMigrator5To6 : BaseDbMigrator
	{
		IDbManager _dbManager;

		/// <summary>
		/// Lives on the instance, so it also keeps counting across repeated TryMigrate calls.
		/// </summary>
		int position = 0;

		public DbMigrator5To6() : base(5, 6)
		{
		}

		public override void TryMigrate(IDbManager dbManager)
		{
			Guard.NotNull(dbManager, nameof(dbManager));
			this._dbManager = dbManager;
			this.SetAppliancePositionToDefault<PersistableHetsbtAppliance>("Position");
			this.SetAppliancePositionToDefault<PersistableSupraMatic4Appliance>("Position");
			this.SetAppliancePositionToDefault<PersistableRollmatic2Appliance>("Position");
		}
		private void SetAppliancePositionToDefault<T>(string columnName, string rowId = null)
		{

			// The table name is the persistable type's name, so each type maps to its own table.
			IList<IDictionary<string, DbValue>> result = _dbManager.ArrayDictForSql($"Select * from {typeof(T).Name}");
			foreach (var row in result)
			{
				string rowidresult = row["RowID"].GetValue<string>();
				int actualposition = 0;
				// A null native value leaves the position at 0, so that row is renumbered too.
				if (row["Position"].nativeValueType != null)
				{
					actualposition = row["Position"].GetValue<int>();
				}
				if (actualposition == 0)
				{
					// Example: rows in the first table with positions 0, 0 and 3 become 0, 1 and
					// 3, and the next table starts at 2.
					string sql = $"Update {typeof(T).Name} Set {columnName} = '{position}' where RowId = '{rowidresult?.Replace("'", "''")}'";
					this.Execute(sql);
					position++;
				}
			}
		}
		private void Execute(string sql)
		{
			if (this._dbManager.ExecuteStatement(sql) < 0)
			{
				throw new MigrationException("Failed to execute statement " + sql);
			}
		}
	}
}
