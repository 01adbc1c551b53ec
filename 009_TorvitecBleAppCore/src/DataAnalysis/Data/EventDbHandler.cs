/*
 * Wraps one file in a Stream, so the event store can be read and written with ordinary stream
 * calls once OpenDb has run. Until then, and again after Dispose, the Can flags report false and
 * Length, Position, Flush, Read, Seek, SetLength and Write throw InvalidOperationException through
 * File.
 */
using System.IO;

namespace Torvitec.BleApp.Core.DataAnalysis.Data
{
    /// <summary>
    /// The file the analytics events wait in until they are sent: a stream over the event data
    /// base file, opened (or created) by <see cref="OpenDb"/>.
    /// </summary>
    public class EventDbHandler : Stream
    {
        private FileStream _file;

        public void OpenDb(string path)
        {
            // GetFullPath comes first so that a bare file name still yields a directory;
            // Path.GetDirectoryName of a bare name is empty, and CreateDirectory rejects that.
            // Creating a directory that already exists does nothing.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            _file = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
        }

        public bool IsOpen => _file != null;

        private FileStream File => _file ?? throw new InvalidOperationException("The event data base is not open");

        public override bool CanRead => _file?.CanRead ?? false;
        public override bool CanSeek => _file?.CanSeek ?? false;
        public override bool CanWrite => _file?.CanWrite ?? false;
        public override long Length => File.Length;
        public override long Position { get => File.Position; set => File.Position = value; }

        public override void Flush() => File.Flush();
        public override int Read(byte[] buffer, int offset, int count) => File.Read(buffer, offset, count);
        public override long Seek(long offset, SeekOrigin origin) => File.Seek(offset, origin);
        public override void SetLength(long value) => File.SetLength(value);
        public override void Write(byte[] buffer, int offset, int count) => File.Write(buffer, offset, count);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _file?.Dispose();
                // Cleared so that IsOpen turns false and later calls fail with the not-open error
                // instead of reaching a disposed stream.
                _file = null;
            }

            base.Dispose(disposing);
        }
    }
}
