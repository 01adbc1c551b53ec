/*
 * Runs database migrations up to a target version through the base migration manager. The stored
 * version number is read and written through a UserVersionAccessor that wraps the same collection
 * provider.
 */
using System;
using System.Collections.Generic;
using Torvitec.App.Core;
using Torvitec.App.Core.Migration;
using Torvitec.Core;
using Torvitec.BlueControl.Core.Storage;
using IDatabaseCollectionProvider = Torvitec.BlueControl.Core.Storage.IDatabaseCollectionProvider;

namespace Torvitec.BlueControl.Core.Persistance.Migration
{
    public class MigrationManager : BaseMigrationManager<IDatabaseCollectionProvider>
    {
        public MigrationManager(
            int migrateToVersion,
            IEnumerable<IDbMigratable<IDatabaseCollectionProvider>> customMigrators)
            : base(migrateToVersion, customMigrators)
        {
        }

        public MigrationManager(int migrateToVersion)
            : this(migrateToVersion, null)
        {
        }

        public override void TryMigrate(IDatabaseCollectionProvider collectionProvider)
        {
            Guard.NotNull(collectionProvider, nameof(collectionProvider));

            try
            {
                // Any exception thrown during migration is caught and discarded, so TryMigrate
                // returns normally whether or not migration completed, and the caller gets no
                // signal either way.
                base.TryMigrate(collectionProvider, new UserVersionAccessor(collectionProvider));
            }
            catch (Exception)
            {
            }
        }
    }
}
