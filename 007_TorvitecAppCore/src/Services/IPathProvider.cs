/*
 * Supplies the storage locations the app uses: a database directory and database paths, plus
 * locations for logs, release notes, event and in-app message storage, and a wearable
 * communication directory.
 */
namespace Torvitec.App.Core.Services
{
    public interface IPathProvider
    {
        string DatabaseStorageDirectory { get; }

        string LibraryDatabaseStoragePath { get; }

        string ApplicationDatabaseStoragePath { get; }

        string LogPath { get; }

        string ReleaseNotesStoragePath { get; }

        string EventDbStoragePath { get; }
        
        string InAppMessagesStoragePath { get; }

        string WearableCommunicationDirectory { get; }
    }
}
