/*
 * Writes each log line to the Android log at a priority matching its level, and copies the line as
 * UTF-8 text to every registered output stream.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UTIL.Debug;
using UTIL.DependencyService;
using AndroidLog = Android.Util.Log;
using LogLevel = UTIL.Logging.LogLevel;

namespace HAL.Android.Debug
{
    /// <summary>
    /// Writes the library's log to the Android device log and to every added output stream.
    /// </summary>
    public class DebugConsole : IDebugConsole
    {
        public static void RegisterDependency()
        {
            DependencyService.Register<IDebugConsole, DebugConsole>(true);
        }

        public IList<Stream> OutputStreams { get; } = new List<Stream>();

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
            switch (level)
            {
                case LogLevel.VERBOSE:
                // Verbose entries are logged at debug priority as well.
                case LogLevel.DEBUG:
                    AndroidLog.Debug(tag, message);
                    break;
                case LogLevel.INFO:
                    AndroidLog.Info(tag, message);
                    break;
                case LogLevel.WARN:
                    AndroidLog.Warn(tag, message);
                    break;
                // Any other level, including an undefined value, is logged at error priority.
                default:
                    AndroidLog.Error(tag, message);
                    break;
            }
            // The copy reads level/tag: message plus a newline; for example, INFO with tag Net and
            // message up gives "INFO/Net: up".
            byte[] line = Encoding.UTF8.GetBytes(level + "/" + tag + ": " + message + "\n");
            // Streams are written in the order they were added and are not flushed. An exception
            // from one stream stops the loop, so the remaining streams are not written.
            foreach (Stream stream in OutputStreams)
                stream.Write(line, 0, line.Length);
        }
    }
}
