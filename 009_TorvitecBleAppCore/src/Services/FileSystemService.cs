namespace Torvitec.BleApp.Core.Services
{
    using Torvitec.Core;
    using System.IO.Abstractions;

    /// <summary>
    /// File system service implementation.
    /// </summary>
    public class FileSystemService : FileSystem, IFileSystemService
    {
        /// <summary>
        /// Gets the cache directory path.
        /// </summary>
        public string CacheDirectory => Xamarin.Essentials.FileSystem.CacheDirectory;
    }
}
