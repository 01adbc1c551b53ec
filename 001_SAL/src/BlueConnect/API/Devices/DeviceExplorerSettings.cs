using PAL.StorageInterface.Interfaces;

namespace SAL.BlueConnect.API.Devices
{
    /// <summary>
    /// ExplorerSettings pull through the to settings to the device explorer.
    /// </summary>
    public class DeviceExplorerSettings
    {
        public DeviceExplorerStorageSettings StorageSettings { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceExplorerSettings"/> class.
        /// </summary>
        public DeviceExplorerSettings()
        {
            // New settings default to the cached storage.
            SetStorageForCache();
        }

        /// <summary>
        /// Sets the Settings.StorageType in a sqlite database (Optional path.)
        /// </summary>
        /// <param name="dbConnection">Db connection.</param>
        public void SetStorageSettingsForSQLite(string dbConnection)
        {
            // A null connection string is stored as an empty one, so DbConnectionString is never
            // null for SQLite.
            if(dbConnection == null)
            {
                dbConnection = "";
            }
            StorageSettings = new DeviceExplorerStorageSettings(DeviceExplorerStorageType.SQLITE_STORAGE, dbConnection);
        }

        /// <summary>
        /// Sets the Settings.StorageType to the binary storage.
        /// </summary>
        public void SetStorageForBinary()
        {
            StorageSettings = new DeviceExplorerStorageSettings(DeviceExplorerStorageType.BINARY_STORAGE);
        }

        /// <summary>
        /// Sets the StorageType to Cache.
        /// </summary>
        public void SetStorageForCache()
        {
            StorageSettings = new DeviceExplorerStorageSettings(DeviceExplorerStorageType.CACHED_STORAGE);
        }

        /// <summary>
        /// Gets the default explorer settings.
        /// </summary>
        /// <value>The default.</value>
        public static DeviceExplorerSettings Default = new DeviceExplorerSettings();
    }
}
