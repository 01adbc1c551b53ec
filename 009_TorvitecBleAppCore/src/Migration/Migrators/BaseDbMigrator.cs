/*
 * Base for single-step schema migrators. The constructor fixes and checks a version pair, and each
 * subclass supplies TryMigrate. MigrationManager.PathOfMigrators chains migrators by matching this
 * pair, runs each one in path order, and then writes ToVersion into user_version.
 */
using HAL.DbManager.Interfaces;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Migration.Migrators
{
    public abstract class BaseDbMigrator : IDbMigratable
    {
        public int FromVersion { get; }
        public int ToVersion { get; }

        /// <param name="fromVersion">
        /// Used SchemaVersion is equal to userVersion in DB as set in
        /// <see cref="MigrationManager.OnStorageManagerInitialized"/>. 
        /// </param>
        /// <exception cref="System.ArgumentException">
        /// Thrown if any of the parameters is invalid.
        /// </exception>
        protected BaseDbMigrator(int fromVersion, int toVersion)
        {
            Guard.That<System.ArgumentException>(fromVersion >= 0,
                new object[]
                {
                    "The fromVersion has to be positive or null",
                    nameof(fromVersion)
                });

            Guard.That<System.ArgumentException>(toVersion >= 0,
                new object[]
                {
                    "The toVersion has to be positive or null",
                    nameof(toVersion)
                });

            // The check is strictly greater, so every migrator moves forward and a chained path
            // cannot loop back. For example, (1, 1) or (2, 1) throws ArgumentException.
            Guard.That<System.ArgumentException>(toVersion > fromVersion,
                new object[]
                {
                    "The toVersion has to be greater than fromVersion",
                    nameof(toVersion)
                });

            FromVersion = fromVersion;
            ToVersion = toVersion;
        }

        public abstract void TryMigrate(IDbManager dbManager);
    }
}
