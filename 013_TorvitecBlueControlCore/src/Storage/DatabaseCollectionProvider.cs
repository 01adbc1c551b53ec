/*
 * Opens the app's LiteDB file once per instance and exposes its collections for templates, event
 * filters and mock-discovery state. The constructor first registers the custom BSON mappings on
 * the process-wide BsonMapper, then opens the database and binds each collection with a non-unique
 * index. The collection properties are assigned only inside OpenDatabase.
 */
using System.IO;
using Torvitec.App.Core.Services;
using Torvitec.BlueControl.Core.Discovery;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed;
using Torvitec.BlueControl.Core.Storage.BsonMappings;
using Torvitec.BlueControl.Core.Templating;
using Torvitec.Core;
using LiteDB;

namespace Torvitec.BlueControl.Core.Storage
{
    public class DatabaseCollectionProvider : IDatabaseCollectionProvider
    {
        private const string DatabaseName = "BlueControl.dblite";
        private readonly IPathProvider _pathProvider;
        private readonly ILiteDatabase _database;

        public DatabaseCollectionProvider(IPathProvider pathProvider)
        {
            Guard.NotNull(pathProvider, nameof(pathProvider));

            _pathProvider = pathProvider;
            
            // Mappings go on BsonMapper.Global before the database is opened, so snapshots,
            // engines and controls in stored documents are converted by the custom mappings.
            // Registration runs again for each new instance.
            RegisterBsonMappings();

            OpenDatabase(out _database);
        }

        private static void RegisterBsonMappings()
        {
            BsonMapper.Global
                .RegisterMapping<MenuValuesSnapshotMapping, Menus.Data.IMenuValuesSnapshot>()
                .RegisterMapping<EngineMapping, Device.Engine>()
                .RegisterMapping<ControlMapping, Device.Control>();
        }

        private void OpenDatabase(out ILiteDatabase database)
        {
            // The file sits in the path provider's database directory under a fixed name.
            var dbPath = Path.Combine(_pathProvider.DatabaseStorageDirectory, DatabaseName);
            database = new LiteDatabase(dbPath);
            
            Templates = database.GetCollection<TemplateConfiguration>();
            // The second argument, false, makes the index non-unique.
            Templates.EnsureIndex(t => t.Id, false);
            
            Filters = database.GetCollection<FilterState>();
            Filters.EnsureIndex(f => f.Event, false);
            
            MockDeviceDiscovery = database.GetCollection<ShouldDiscoverMockDevicesState>();
            MockDeviceDiscovery.EnsureIndex(d => d.Id, false);
        }

        public ILiteCollection<TemplateConfiguration> Templates { get; private set; }
        public ILiteCollection<FilterState> Filters { get; private set; }
        public ILiteCollection<ShouldDiscoverMockDevicesState> MockDeviceDiscovery { get; private set; }
        
        /// <summary>
        /// Reads and writes the user version number stored in the database file itself.
        /// </summary>
        public int UserVersion
        {
            get => _database.UserVersion;
            set => _database.UserVersion = value;
        }
    }
}
