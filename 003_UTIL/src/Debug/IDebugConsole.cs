using System.Collections.Generic;
using System.IO;

using UTIL.Logging;

namespace UTIL.Debug
{
    public interface IDebugConsole
    {
        /// <summary>
		/// List of output streams
		/// </summary>
		IList<Stream> OutputStreams { get; }

        /// <summary>
        /// Adds an output for logs as stream
        /// </summary>
        void AddOutputStream(Stream stream);

        /// <summary>
        /// Removes an output for logs as stream
        /// </summary>
        void RemoveOutputStream(Stream stream);

        /// <summary>
        /// FallbackConsole discards everything here, so callers cannot rely on a message being
        /// kept.
        /// </summary>
        void WriteLine(string tag, string message, LogLevel level);
    }
}
