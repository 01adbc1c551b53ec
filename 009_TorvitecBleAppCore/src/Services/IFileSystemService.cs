namespace Torvitec.BleApp.Core.Services
{
    using System.IO.Abstractions;

    /// <summary>
    /// File system service.
    /// </summary>
    public interface IFileSystemService : IFileSystem
    {
        /// <summary>
        /// Gets the cache directory path.
        /// </summary>
        string CacheDirectory { get; }
    }
}
