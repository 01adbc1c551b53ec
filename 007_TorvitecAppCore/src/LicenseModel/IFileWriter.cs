/*
 * Asynchronously writes a T to a file path, a stream or a text writer; T is contravariant.
 */
using System.IO;
using System.Threading.Tasks;

namespace Torvitec.App.Core.LicenseModel
{
    public interface IFileWriter<in T>
    {
        Task Write(T instance, string outputPath);
        Task Write(T instance, Stream stream);
        Task Write(T instance, TextWriter writer);
    }
}
