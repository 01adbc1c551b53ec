/*
 * A debug console that discards everything: streams are never stored and WriteLine writes nothing.
 */
using System.Collections.Generic;
using System.IO;
using UTIL.Debug;
using UTIL.Logging;

namespace HAL.Debug
{
    public class FallbackConsole : IDebugConsole
    {
        /// <summary>
        /// A new empty list is returned on each read, so anything added to it is lost.
        /// </summary>
        public IList<Stream> OutputStreams => new List<Stream>();
        public void AddOutputStream(Stream stream)
        {
        }
        public void RemoveOutputStream(Stream stream)
        {
        }
        public void WriteLine(string tag, string message, LogLevel level)
        {
            
        }
    }
}
