/*
 * A debug console that throws away every line written to it; RegisterDependency makes
 * IDebugConsole resolve to it. Added output streams are kept in a list but are never written to.
 */
using System.Collections.Generic;
using System.IO;
using UTIL.Debug;
using UTIL.DependencyService;
using UTIL.Logging;

namespace Torvitec.App.Core.BlueConnect.Logging
{
    public class NoLogDebugConsole: IDebugConsole
    {
        public static void RegisterDependency()
        {
            DependencyService.Register<IDebugConsole, NoLogDebugConsole>();
        }

        public void AddOutputStream(Stream stream)
        {
            OutputStreams.Add(stream);
        }

        public void RemoveOutputStream(Stream stream)
        {
            OutputStreams.Remove(stream);
        }

        public void WriteLine(string tag, string message, LogLevel level)
        {
        }

        public IList<Stream> OutputStreams { get; } = new List<Stream>();
    }
}
