using System;
using System.Collections.Generic;
using Torvitec.BleApp.Core.Migration.Migrators;
using Torvitec.Core;
using HAL.DbManager.Interfaces;

namespace Torvitec.BleApp.Core.Migration
{
    /// <summary>
    /// Holds the registered migrators and moves the database's user_version up to the target
    /// version through a chain of them.
    /// </summary>
    public class MigrationManager
    {
        private readonly int _migrateToVersion;
        public IList<IDbMigratable> Migrators { get; } = new List<IDbMigratable>();

        /// <param name="migrateToVersion">
        /// Represents the latest database schema version.
        /// </param>
        public MigrationManager(int migrateToVersion)
        {
            _migrateToVersion = migrateToVersion;
        }

        /// <summary>
        /// Gets called after StorageManager successfully initialized (and injected DbManager).
        /// This runs before any repository gets called. So all migration is done before the application starts using the entities.
        /// Especially in the android application it is essential to have a synchronous migration process.
        /// </summary>
        public void OnStorageManagerInitialized(IDbManager dbManager)
        {
            Guard.NotNull(dbManager, nameof(dbManager));

            // Any exception is discarded, so startup continues. user_version stays at the last
            // step that completed, and the next start resumes from there.
            try
            {
                var userVersionWriter = new PragmaIntAccessor(dbManager, "user_version");
                TryMigrate(dbManager, userVersionWriter);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public void TryMigrate(IDbManager dbManager, IPragmaAccessor<int> userVersionWriter)
        {
            var currentVersion = userVersionWriter.Get();
            // A negative user_version is reset to 0 and read back, so the path search starts from
            // a version the migrators know.
            if (currentVersion < 0)
            {
                userVersionWriter.Set(0);
                currentVersion = userVersionWriter.Get();
            }
            // A database at or above the target, including one newer than this app knows, is left
            // untouched.
            if (currentVersion >= _migrateToVersion)
                return;

            var migrators = PathOfMigrators(currentVersion, _migrateToVersion);
            if (migrators == null)
            {
                throw new Exception("Could not find any matching IDbManager.", new NullReferenceException());
            }

            foreach (var migrator in migrators)
            {
                // user_version is written after every step rather than once at the end, so a step
                // that throws is retried alone on the next start.
                migrator.TryMigrate(dbManager);
                // Always set to new current version
                userVersionWriter.Set(migrator.ToVersion);
            }
        }

        /// <summary>
        /// This would be rather easy to do if most of the migrations were one step. The most common behaviour would be
        /// - the case that every migrator translates from one version to the next one
        /// - already throws if from is greater than to
        /// - already throws if migrator.from is the same as migrator.to
        /// The main use case here is beeing able to make jumps. As we do have a migration from version0 to version1, but only a few do have
        /// a 0->1 migration implementation. BeeoneApplication would be firstly use version0 and we want to migrate it to version1 (without any changes).
        /// Therefore we have to cover not only explicit steps here, but also trying to find a valid path.
        /// </summary>
        public IList<IDbMigratable> PathOfMigrators(int from, int toVersion)
        {
            // Depth-first search in registration order: the first chain found wins, not the
            // shortest. With 0→1, 1→3 and 0→3 registered in that order and target 3, the result is
            // [0→1, 1→3].
            foreach (var m in Migrators)
            {
                // Only steps that go strictly upward are followed, so each recursion starts from a
                // higher version and the search always ends.
                if (m.FromVersion == from && m.ToVersion > m.FromVersion)
                {
                    if (m.ToVersion == toVersion)
                    {
                        // Just return this one migrator, a perfect match for a migration path!
                        return
                            new List<IDbMigratable>
                            {
                                m
                            };
                    }

                    // Steps that would overshoot the target are skipped, because a chain must end
                    // exactly on toVersion.
                    if (m.ToVersion <= toVersion)
                    {
                        // continue recursively with migration path
                        var path = PathOfMigrators(m.ToVersion, toVersion);
                        if (path != null)
                        {
                            // this migrator is part of the new path
                            path.Insert(0, m);
                            return path;
                        }
                    }
                }
            }
            // Null means no chain of registered migrators leads from 'from' exactly to toVersion.
            return null;
        }
    }
}
