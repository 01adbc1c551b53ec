/*
 * Exposes the usual System.IO.Abstractions file system together with the Xamarin.Essentials cache
 * directory path.
 */
using System.IO.Abstractions;

namespace Torvitec.BlueControl.Core.IO
{
    public class FileSystemService : FileSystem, IFileSystemService
    {
        public string CacheDirectory => Xamarin.Essentials.FileSystem.CacheDirectory;
    }
}
