/*
 * One migration step from one database version to another, applied to a persistence service.
 */
namespace Torvitec.App.Core.Migration
{
    public interface IDbMigratable<TPersistenceService>
    {
        int FromVersion { get; }
        int ToVersion { get; }

        void TryMigrate(TPersistenceService persistenceService);
    }
}
