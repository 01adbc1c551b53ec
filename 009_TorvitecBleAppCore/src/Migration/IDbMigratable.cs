/*
 * One database migration step, from one integer schema version to another, applied through the
 * given database manager.
 */
using HAL.DbManager.Interfaces;

namespace Torvitec.BleApp.Core.Migration
{
    public interface IDbMigratable
    {
        int FromVersion { get; }
        int ToVersion { get; }
        void TryMigrate(IDbManager dbManager);
    }
}
