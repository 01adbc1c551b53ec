using LiteDB;
using Torvitec.Core;

namespace Torvitec.App.Core.LiteDb
{
    /// <summary>
    /// Holds one LiteDB database, opened by OpenDb and closed by Dispose.
    /// </summary>
    public abstract class LiteDbHandler : ILiteDbHandler
    {
        protected LiteDatabase LiteDb { get; private set; }

        public bool IsOpen => LiteDb != null;

        public bool OpenDb(string dbPath)
        {
            Guard.NotNull(dbPath, nameof(dbPath));

            LiteDb?.Dispose();
            LiteDb = new LiteDatabase(dbPath);
            return IsOpen;
        }

        public void Dispose()
        {
            LiteDb?.Dispose();
            LiteDb = null;
        }
    }
}
