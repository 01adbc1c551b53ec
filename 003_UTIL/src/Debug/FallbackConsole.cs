/*
 * No-op IDebugConsole: WriteLine discards every message, and the three stream members throw
 * NotImplementedException, so callers can use it only for WriteLine.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UTIL.Logging;

namespace UTIL.Debug
{
	public class FallbackConsole : IDebugConsole
    {
        public FallbackConsole()
        {
        }

        /// <summary>
		/// List of output streams
		/// </summary>
		public IList<Stream> OutputStreams
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public void AddOutputStream(Stream stream)
        {
            throw new NotImplementedException();
        }

        public void RemoveOutputStream(Stream stream)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Ignores tag, message and level alike, so nothing is written at any LogLevel.
        /// </summary>
        public void WriteLine(string tag, string message, LogLevel level)
        {
        }
    }
}
