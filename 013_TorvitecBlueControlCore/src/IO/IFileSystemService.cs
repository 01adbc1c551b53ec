/*
 * A System.IO.Abstractions file system extended with a cache directory path.
 */
using System.IO.Abstractions;

namespace Torvitec.BlueControl.Core.IO
{
    public interface IFileSystemService : IFileSystem
    {
        string CacheDirectory { get; }
    }
}
