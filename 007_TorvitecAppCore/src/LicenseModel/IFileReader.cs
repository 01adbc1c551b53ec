/*
 * Asynchronously reads a T from a file path, a stream or a text reader.
 */
using System.IO;
using System.Threading.Tasks;

namespace Torvitec.App.Core.LicenseModel
{
    public interface IFileReader<T>
    {
        Task<T> Read(string path);
        Task<T> Read(Stream stream);
        Task<T> Read(TextReader reader);
    }
}
