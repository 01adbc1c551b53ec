/*
 * Holds the storage type and database connection string that DeviceExplorer reads to pick its
 * Storage; the string defaults to empty.
 */
namespace SAL.BlueConnect.API.Devices
{
    /// <summary>
    /// Explorer StorageSettings.
    /// </summary>
    public class DeviceExplorerStorageSettings
    {
        public DeviceExplorerStorageType StorageType { get; private set; }

        public string DbConnectionString { get; private set; }

        internal DeviceExplorerStorageSettings(DeviceExplorerStorageType storageType, string dbConnection = "")
        {
            this.StorageType = storageType;
            this.DbConnectionString = dbConnection; 
        }
    }
}
