using System;
using System.Collections.Generic;

namespace Torvitec.App.Core.Migration
{
    /// <summary>
    /// Moves a store's schema version up to the target version through a chain of migrators,
    /// writing the version after every step, so a step that fails is retried alone next time.
    /// </summary>
    public abstract class BaseMigrationManager<TPersistenceService>
    {
        private readonly int _migrateToVersion;

        public IList<IDbMigratable<TPersistenceService>> Migrators { get; }

        /// <param name="migrateToVersion">The latest schema version.</param>
        /// <param name="customMigrators">The migrators to choose the chain from; null gives none.</param>
        protected BaseMigrationManager(int migrateToVersion, IEnumerable<IDbMigratable<TPersistenceService>> customMigrators)
        {
            _migrateToVersion = migrateToVersion;
            Migrators = new List<IDbMigratable<TPersistenceService>>(customMigrators ?? Array.Empty<IDbMigratable<TPersistenceService>>());
        }

        public abstract void TryMigrate(TPersistenceService persistenceService);

        protected void TryMigrate(TPersistenceService persistenceService, IPropertyAccessor<int> versionAccessor)
        {
            var currentVersion = versionAccessor.Get();
            // A negative version is reset to 0, so the path search starts from a version the
            // migrators know.
            if (currentVersion < 0)
            {
                currentVersion = versionAccessor.Set(0);
            }

            // A store at or above the target, including one newer than this app knows, is left
            // untouched.
            if (currentVersion >= _migrateToVersion)
            {
                return;
            }

            var migrators = PathOfMigrators(currentVersion, _migrateToVersion)
                            ?? throw new InvalidOperationException($"No chain of migrators leads from version {currentVersion} to {_migrateToVersion}");

            foreach (var migrator in migrators)
            {
                migrator.TryMigrate(persistenceService);
                versionAccessor.Set(migrator.ToVersion);
            }
        }

        /// <summary>
        /// Depth-first in registration order: the first chain that ends exactly on toVersion wins;
        /// null when there is none.
        /// </summary>
        public IList<IDbMigratable<TPersistenceService>> PathOfMigrators(int from, int toVersion)
        {
            foreach (var migrator in Migrators)
            {
                if (migrator.FromVersion != from || migrator.ToVersion <= migrator.FromVersion || migrator.ToVersion > toVersion)
                {
                    continue;
                }

                if (migrator.ToVersion == toVersion)
                {
                    return new List<IDbMigratable<TPersistenceService>> { migrator };
                }

                var path = PathOfMigrators(migrator.ToVersion, toVersion);
                if (path != null)
                {
                    path.Insert(0, migrator);
                    return path;
                }
            }

            return null;
        }
    }
}
