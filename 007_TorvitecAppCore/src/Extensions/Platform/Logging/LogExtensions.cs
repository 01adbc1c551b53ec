using MvvmCross.Logging;

namespace Torvitec.App.Core.Extensions.Platform.Logging
{
    public static class LogExtensions
    {
        /// <summary>
        /// Lets a caller skip building a trace message that would not be written.
        /// </summary>
        public static bool IsTraceEnabled(this IMvxLog log) => log.IsLogLevelEnabled(MvxLogLevel.Trace);

        public static bool IsDebugEnabled(this IMvxLog log) => log.IsLogLevelEnabled(MvxLogLevel.Debug);
    }
}
