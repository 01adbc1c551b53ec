/*
 * Writes a T as text, either to a file in a directory or to a caller's stream, each time through
 * the subclass's Write(T, TextWriter).
 */
using System.IO;
using System.Threading.Tasks;
using Torvitec.Core;

namespace Torvitec.App.Core.LicenseModel
{
    /// <summary>
    /// Writes an instance as text; given a directory, the file is named by FilenameFor.
    /// </summary>
    public abstract class BaseFileWriter<T> : IFileWriter<T>
    {
        protected abstract string FilenameFor(T instance);

        public async Task Write(T instance, string outputPath)
        {
            Guard.NotNull(outputPath, nameof(outputPath));
            // outputPath is a directory joined with the subclass's file name; an existing file of
            // that name is overwritten.
            using var writer = new StreamWriter(Path.Combine(outputPath, FilenameFor(instance)));
            await Write(instance, writer).ConfigureAwait(false);
        }

        public async Task Write(T instance, Stream stream)
        {
            Guard.NotNull(stream, nameof(stream));
            // leaveOpen keeps the caller's stream usable after the writer is disposed.
            using var writer = new StreamWriter(stream, leaveOpen: true);
            await Write(instance, writer).ConfigureAwait(false);
            // Pushes the buffered text into the stream before the writer is disposed.
            await writer.FlushAsync().ConfigureAwait(false);
        }

        public abstract Task Write(T instance, TextWriter writer);
    }
}
