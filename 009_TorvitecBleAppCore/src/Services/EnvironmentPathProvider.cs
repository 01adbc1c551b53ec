/*
 * Builds each storage location beneath one base directory: the local application data folder
 * joined with this class's namespace name. Every property recomputes its path on each read, so all
 * paths follow that base.
 */
using System;
using System.IO;
using Torvitec.App.Core.Services;

namespace Torvitec.BleApp.Core.Services
{
    public class EnvironmentPathProvider : IPathProvider
    {
        /// <summary>
        /// The namespace text becomes a folder name, so renaming the namespace moves every stored
        /// file.
        /// </summary>
        public string DatabaseStorageDirectory => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), GetType().Namespace);

        public string LibraryDatabaseStoragePath => Path.Combine(DatabaseStorageDirectory, "torvitec-ble.sqlite3");

        public string ApplicationDatabaseStoragePath => Path.Combine(DatabaseStorageDirectory, "app.sqlite3");

        public string LogPath => Path.Combine(DatabaseStorageDirectory, "logs");

        public string ReleaseNotesStoragePath => Path.Combine(DatabaseStorageDirectory, "releasenotes.db");

        public string EventDbStoragePath => Path.Combine(DatabaseStorageDirectory, "events.db");

        public string InAppMessagesStoragePath => Path.Combine(DatabaseStorageDirectory, "inapp-messages.sqlite3");

        public string WearableCommunicationDirectory => Path.Combine(DatabaseStorageDirectory, "wearables");
    }
}
