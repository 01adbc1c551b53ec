/*
 * Hands out database managers by type, keeping one SQLite manager per connection string in a
 * static cache so repeated requests share one opened connection. CreateDbManager must run first
 * for a given string: until it has, GetSQLiteDbManager throws and CloseConnection and
 * OpenConnection return false. MySQL and any other type get a new, uncached EmptyDbManager on each
 * call.
 */
using HAL.DbManager.Interfaces.SQLite;
using System.Collections.Generic;

namespace HAL.DbManager.Interfaces
{
    public class DbManager
    {
        /// <summary>
        /// The key is the connection string alone, so a later CreateDbManager call with the same
        /// string returns the cached manager and ignores its metaDataString.
        /// </summary>
        private static readonly Dictionary<string, SQLiteManager> _sqliteManagers = new Dictionary<string, SQLiteManager>();

        public static string RowID = "RowID";

        public static IDbManager CreateDbManager(DbManagerType type, string connectionString = "", string metaDataString = "")
        {
            IDbManager manager;

            switch (type)
            {
                case DbManagerType.SQLite:
                    // Lookup, construction, opening and caching happen under this one lock, so two
                    // callers racing with the same string end up sharing a single manager.
                    lock (_sqliteManagers)
                    {
                        if (!_sqliteManagers.TryGetValue(connectionString, out var dbManager))
                        {
                            dbManager = new SQLiteManager(connectionString, metaDataString);
                            // The connection is opened only here, at creation; a cached manager is
                            // returned as it is, whether or not it was closed since.
                            dbManager.OpenConnection();

                            _sqliteManagers[connectionString] = dbManager;
                        }
                        
                        manager = dbManager;
                    }
                    break;
                case DbManagerType.MySQL:
                    return new EmptyDbManager();
                default:
                    return new EmptyDbManager();
            }

            return manager;
        }

        /// <summary>
        /// Throws KeyNotFoundException when no CreateDbManager call has cached a manager for this
        /// exact string.
        /// </summary>
        public static IDbManager GetSQLiteDbManager(string connectionString)
        {
            if (!_sqliteManagers.TryGetValue(connectionString, out var manager))
                throw new KeyNotFoundException("Unable to find a sqlite db manager for the connection string " + connectionString);
            return manager;
        }

        /// <summary>
        /// Closing leaves the manager in the cache, so OpenConnection with the same string can
        /// reopen it later.
        /// </summary>
        public static bool CloseConnection(string connectionString)
        {
            if (!_sqliteManagers.TryGetValue(connectionString, out var manager))
                return false;
            return manager.CloseConnection();
        }

        public static bool OpenConnection(string connectionString)
        {
            if (!_sqliteManagers.TryGetValue(connectionString, out var manager))
                return false;
            return manager.OpenConnection();
        }
    }
}
