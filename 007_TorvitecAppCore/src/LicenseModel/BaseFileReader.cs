/*
 * Reads a T from a file path or an open stream by wrapping either in a StreamReader and passing it
 * to the subclass's Read(TextReader).
 */
using System.IO;
using System.Threading.Tasks;
using Torvitec.Core;

namespace Torvitec.App.Core.LicenseModel
{
    /// <summary>
    /// Reads files and streams as text; subclasses read the text.
    /// </summary>
    public abstract class BaseFileReader<T> : IFileReader<T>
    {
        public async Task<T> Read(string path)
        {
            Guard.NotNull(path, nameof(path));
            using var reader = new StreamReader(path);
            return await Read(reader).ConfigureAwait(false);
        }

        public async Task<T> Read(Stream stream)
        {
            Guard.NotNull(stream, nameof(stream));
            // Disposing this reader also closes the caller's stream, unlike the writer, which
            // leaves its stream open.
            using var reader = new StreamReader(stream);
            return await Read(reader).ConfigureAwait(false);
        }

        public abstract Task<T> Read(TextReader reader);
    }
}
