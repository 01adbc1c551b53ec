using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Android.Content;
using Torvitec.App.Core.Services;
using Torvitec.Core;
using Microsoft.AppCenter.Crashes;

namespace Torvitec.App.Android.Services
{
    /// <summary>
    /// Android platform specific <see cref="IPathProvider"/> implementation.
    /// </summary>
    public class AndroidPathProvider : IPathProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AndroidPathProvider"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public AndroidPathProvider(Context context)
        {
            Guard.NotNull(context, nameof(context));
            _context = context;

            // The directory is created up front, so wearable files can be written to it without
            // checking first.
            if (!Directory.Exists(WearableCommunicationDirectory))
            {
                Directory.CreateDirectory(WearableCommunicationDirectory);
            }
        }

        /// <summary>
        /// App-private internal storage. Every path below lives in this directory.
        /// </summary>
        public string DatabaseStorageDirectory => _context.FilesDir.AbsolutePath;

        /// <summary>
        /// Gets the library database storage path.
        /// </summary>
        public string LibraryDatabaseStoragePath => Path.Combine(DatabaseStorageDirectory, "torvitec-ble.sqlite3");

        /// <summary>
        /// Gets the application database storage path.
        /// </summary>
        public string ApplicationDatabaseStoragePath => Path.Combine(DatabaseStorageDirectory, "app.sqlite3");
        
        /// <summary>
        /// The path to the log file.
        /// </summary>
        public string LogPath => Path.Combine(DatabaseStorageDirectory, "logs");

        /// <summary>
        /// Gets the release notes storage path.
        /// </summary>
        public string ReleaseNotesStoragePath => CopyFile("releasenotes.db");

        /// <summary>
        /// Gets the event database storage path.
        /// </summary>
        public string EventDbStoragePath => Path.Combine(DatabaseStorageDirectory, "events.db");
        
        /// <summary>
        /// Gets the in-app messages database storage path.
        /// </summary>
        public string InAppMessagesStoragePath => Path.Combine(DatabaseStorageDirectory, "inapp-messages.sqlite3");
        
        /// <summary>
        /// The path to where *.wc files are stored before they're sent to the wearable device.
        /// </summary>
        public string WearableCommunicationDirectory => Path.Combine(DatabaseStorageDirectory, "wearables");

        private readonly Context _context;

        /// <summary>
        /// Copies a bundled asset into FilesDir and returns the destination path. The file is
        /// rewritten only when its content differs from the asset.
        /// </summary>
        private string CopyFile(string filePath)
        {
            Guard.NotEmpty(filePath, nameof(filePath));

            string destinationPath = Path.Combine(_context.FilesDir.AbsolutePath, filePath);
            // The asset is buffered fully in memory so its hash can be compared with the file
            // already on disk.
            using var md5 = MD5.Create();
            try
            {
                using (var stream = new MemoryStream())
                {
                    using (var assetReader = new BinaryReader(_context.Assets.Open(filePath)))
                    {
                        var buffer = new byte[2048];
                        int bytesRead = 0;
                        using (var fileWriter = new BinaryWriter(stream))
                        {
                            while ((bytesRead = assetReader.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                fileWriter.Write(buffer, 0, bytesRead);
                            }
                        }
                    }

                    // ToArray still works here even though disposing the BinaryWriter has closed
                    // the MemoryStream.
                    if (File.Exists(destinationPath)
                        && md5.ComputeHash(stream.ToArray()).SequenceEqual(md5.ComputeHash(File.ReadAllBytes(destinationPath))))
                    {
                        return destinationPath;
                    }

                    // Replaces the whole destination file with the asset bytes.
                    File.WriteAllBytes(destinationPath, stream.ToArray());
                }
            }
            catch (System.Exception ex)
            {
                // Any failure, such as a missing asset or an IO error, is reported to App Center,
                // and the destination path is still returned whether or not a file exists there.
                Crashes.TrackError(ex);
            }

            return destinationPath;
        }
    }
}
