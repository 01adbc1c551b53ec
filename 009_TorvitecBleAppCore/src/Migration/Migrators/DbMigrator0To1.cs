using HAL.DbManager.Interfaces;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Migration.Migrators
{
    /// <summary>
    /// Registering this no-op step gives version-0 databases a path to version 1 and beyond. Their
    /// stored data is unchanged.
    /// </summary>
    public class DbMigrator0To1 : BaseDbMigrator
    {
        public DbMigrator0To1() : base(0, 1)
        {
        }

        /// <summary>
        /// This migration does nothing, otherwise the first DB migration automatically deletes all existing products from the database.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">Thrown if the dbManager is null</exception>
        public override void TryMigrate(IDbManager dbManager)
        {
            Guard.NotNull(dbManager, nameof(dbManager));
            // Nothing to do here...
        }
    }
}
