/*
 * Builds the app's Android storage locations under the context's internal files directory, which
 * holds two SQLite database files and a logs folder.
 */
using System.IO;
using Android.Content;
using Torvitec.Core;

namespace Torvitec.BlueControl.Android.Services
{
    public class AndroidPathProvider : 
        App.Core.Services.IPathProvider
    {
        private readonly Context _context;

        public AndroidPathProvider(Context context)
        {
            Guard.NotNull(context, nameof(context));
            _context = context;
        }

        /// <summary>
        /// Read from the context on each access rather than cached, and every other path here is
        /// combined from it.
        /// </summary>
        public string DatabaseStorageDirectory => _context.FilesDir.AbsolutePath;
        public string LibraryDatabaseStoragePath => Path.Combine(DatabaseStorageDirectory, "torvitec-bluecontrol.sqlite3");
        public string ApplicationDatabaseStoragePath => Path.Combine(DatabaseStorageDirectory, "app.sqlite3");
        public string LogPath => Path.Combine(DatabaseStorageDirectory, "logs");
    }
}
