/*
 * Passes debug console output on to an ILogger, so text written through IDebugConsole ends up in
 * the logging pipeline resolved from the MvvmCross IoC container. RegisterDependency makes
 * IDebugConsole resolve to this class. The parameterless constructor needs an ILogger already
 * registered with Mvx. Output streams are only kept in a list, and WriteLine never writes to them.
 */
using Microsoft.Extensions.Logging;
using MvvmCross;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UTIL.Debug;
using UTIL.DependencyService;
using UTIL.Logging;
using LogLevel = UTIL.Logging.LogLevel;

namespace Torvitec.App.Core.BlueConnect.Logging
{
    public class MvxLogDebugConsole : IDebugConsole
    {
        private readonly ILogger _logger;

        public static void RegisterDependency()
        {
            DependencyService.Register<IDebugConsole, MvxLogDebugConsole>();
        }

        public MvxLogDebugConsole() : this(Mvx.IoCProvider.Resolve<ILogger>())
        { }

        public IList<Stream> OutputStreams { get; } = new List<Stream>();

        public MvxLogDebugConsole(ILogger logger)
        {
            _logger = logger;
        }

        public void AddOutputStream(Stream stream)
        {
            OutputStreams.Add(stream);
        }

        public void RemoveOutputStream(Stream stream)
        {
            OutputStreams.Remove(stream);
        }

        /// <summary>
        /// Maps each level to the nearest ILogger method, and the tag is dropped. A level outside
        /// the six known ones is logged as an error with the class name in front. For example,
        /// message "hello" becomes "MvxLogDebugConsole:?? errorMessage:hello".
        /// </summary>
        public void WriteLine(string tag, string message, LogLevel level)
        {
            switch (level)
            {
                case LogLevel.VERBOSE:
                    _logger.LogTrace(message);
                    break;
                case LogLevel.DEBUG:
                    _logger.LogDebug(message);
                    break;
                case LogLevel.INFO:
                    _logger.LogInformation(message);
                    break;
                case LogLevel.WARN:
                    _logger.LogWarning(message);
                    break;
                case LogLevel.ERROR:
                    _logger.LogError(message);
                    break;
                case LogLevel.WTF:
                    _logger.LogCritical(message);
                    break;
                default:
                    var errorMessage = string.Format(CultureInfo.InvariantCulture, "{0} errorMessage:{1}", GetType().Name + ":??", message);
                    _logger.LogError(errorMessage);
                    break;
            }
        }
    }
}
