/*
 * Creates one database-backed storage manager per persisted model type, all at the application
 * database path from the path provider, and registers each as an IoC singleton. A migration
 * manager targets the required database version, gets its migrators by reflection in the
 * constructor and receives a SQLite database manager once all storages exist. DeleteAll resolves
 * the storage managers from Mvx.IoCProvider, so they must be registered there first. It clears
 * every listed store except common data, where it only resets the missing-login popup flag.
 */
using System;
using System.Threading.Tasks;
using SAL.DynamicStorage;
using HAL.DbManager.Interfaces;
using MvvmCross;
using MvvmCross.IoC;
using Torvitec.Core;
using Torvitec.Core.Linq;
using Torvitec.App.Core.Services;
using Torvitec.App.Core.Setups;
using Torvitec.BleApp.Core.Models.Persistance;
using Torvitec.BleApp.Core.Migration;
using System.Linq;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Migration.Migrators;
using Torvitec.BleApp.Core.Extensions.System;
namespace Torvitec.BleApp.Core.Services
{
    public class StorageService : IStorageService, IComponentSetup
    {
        // Always increase exactly by one and add a new DB migrator for it
        private const int _necessaryDbVersion = 6;
        /// <summary>
        /// Built with the target version; its migrators are added in the constructor, and it
        /// receives the database manager in Initialize.
        /// </summary>
        private readonly MigrationManager _migrationManager = new(_necessaryDbVersion);
        private readonly IPathProvider _pathProvider;

        private string ApplicationDatabaseStoragePath => _pathProvider.ApplicationDatabaseStoragePath;
        /// <summary>
        /// Assigned in Initialize and used by DeleteAll, which rewrites the common data entry
        /// instead of removing it.
        /// </summary>
        private IDynamicStorageManager<PersistableCommonData> _commonDataStorageManager;
        #region Constructor

        public StorageService(IPathProvider pathProvider)
        {
            Guard.NotNull(pathProvider, nameof(pathProvider));

            _pathProvider = pathProvider;

            // Every creatable type in the core assembly that inherits BaseDbMigrator is
            // instantiated and added, so a new migrator is picked up as soon as it exists in that
            // assembly.
            _migrationManager.Migrators.AddRange(CoreProject.Assembly.CreatableTypes()
                                                            .Inherits<BaseDbMigrator>()
                                                            .Create<BaseDbMigrator>());
        }

        #endregion

        #region IStorageService implementation

        public void Initialize(IMvxIoCProvider ioc)
        {
            Console.WriteLine("Database storage directory is " + _pathProvider.DatabaseStorageDirectory);
            NewStorage<PersistableSilentDrive2Appliance>(ioc);
            NewStorage<PersistableRollmatic2Appliance>(ioc);
            NewStorage<PersistableHetsbtAppliance>(ioc);
            NewStorage<PersistableSupraMatic4Appliance>(ioc);
            NewStorage<PersistableKeyInfo>(ioc);
            NewStorage<PersistableChannel>(ioc);
            NewStorage<PersistableContingentPurchase>(ioc);
            NewStorage<PersistableUserAuthentication>(ioc);
            NewStorage<PersistableLoginData>(ioc);
            NewStorage<PersistableBackupState>(ioc);
            NewStorage<PersistableSharedKeyInformation>(ioc);
            // Only this manager is kept in a field, because DeleteAll must read and rewrite common
            // data rather than remove it.
            _commonDataStorageManager = NewStorage<PersistableCommonData>(ioc);
            NewStorage<PersistablePurchaseItem>(ioc);

            // Handed to the migration manager only after every storage manager for the same
            // database path has been created.
            var dbManager = DbManager.GetSQLiteDbManager(ApplicationDatabaseStoragePath);
            _migrationManager.OnStorageManagerInitialized(dbManager);

            // Built through IoC after all storage singletons are registered.
            ioc.RegisterSingleton<IRepository<Torvitec.App.Core.Interfaces.IAppliance>>(ioc
                .IoCConstruct<ApplianceRepository>());
        }

        public async Task DeleteAll()
        {
            await Delete<PersistableSilentDrive2Appliance>().ConfigureAwait(false);
            await Delete<PersistableRollmatic2Appliance>().ConfigureAwait(false);
            await Delete<PersistableHetsbtAppliance>().ConfigureAwait(false);
            await Delete<PersistableSupraMatic4Appliance>().ConfigureAwait(false);
            await Delete<PersistableKeyInfo>().ConfigureAwait(false);
            await Delete<PersistableChannel>().ConfigureAwait(false);
            await Delete<PersistableContingentPurchase>().ConfigureAwait(false);
            await Delete<PersistableUserAuthentication>().ConfigureAwait(false);
            await Delete<PersistableLoginData>().ConfigureAwait(false);
            await Delete<PersistableBackupState>().ConfigureAwait(false);
            await Delete<PersistableSharedKeyInformation>().ConfigureAwait(false);
            await Delete<PersistablePurchaseItem>().ConfigureAwait(false);
            // A null result and an empty list both lead to a fresh CommonData being stored.
            // Otherwise the first entry is kept with only DontShowMissingLoginPopup set to false.
            // Any exception is logged at debug level and swallowed, and the removals above have
            // already completed by then.
            try
            {
                var c = null as CommonData;
                var persistableCommonDataEntries = await _commonDataStorageManager.GetAsync().ConfigureAwait(false);
                if(persistableCommonDataEntries == null)
                {
                    c = new CommonData();
                    c.DontShowMissingLoginPopup = false;
                    await _commonDataStorageManager.SetAsync(PersistableCommonData.ForInstance(c)).ConfigureAwait(false);
                    return;
                }
                // Only the first entry is rewritten; an empty list yields null here.
                var persistableCommonData = persistableCommonDataEntries.FirstOrDefault();
                if (persistableCommonData == null)
                {
                    c = new CommonData();
                    c.DontShowMissingLoginPopup = false;
                    await _commonDataStorageManager.SetAsync(PersistableCommonData.ForInstance(c)).ConfigureAwait(false);
                    return;
                }
                c = persistableCommonData.ToInstance();
                c.DontShowMissingLoginPopup = false;
                await _commonDataStorageManager.SetAsync(PersistableCommonData.ForInstance(c)).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                UTIL.Logging.Log.Debug(e.Message);
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Each manager is registered as the singleton for its own type T, so each model type gets
        /// one shared manager.
        /// </summary>
        private IDynamicStorageManager<T> NewStorage<T>(IMvxIoCProvider ioc) where T : class, IStorageObject, new()
        {
            var storageManager = new DynamicStorageManager<T>(DynamicStorageSettings.Database, ApplicationDatabaseStoragePath);

            ioc.RegisterSingleton<IDynamicStorageManager<T>>(storageManager);

            return storageManager;
        }

        private Task Delete<T>() where T : class, IStorageObject, new()
        {
            // Resolves from the global provider, not from the ioc passed to Initialize.
            return Mvx.IoCProvider.Resolve<IDynamicStorageManager<T>>().RemoveAllAsync();
        }

        #endregion
    }
}
