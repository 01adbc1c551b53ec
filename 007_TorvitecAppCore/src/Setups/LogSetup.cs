/*
 * Replaces the NLog configuration with one console target that receives every level from Trace to
 * Fatal.
 */
using LiteDB;
using MvvmCross.IoC;
using NLog;
using NLog.Config;
using NLog.Targets;
using LogLevel = NLog.LogLevel;

namespace Torvitec.App.Core.Setups
{
    /// <summary>
    /// Common setup that connects the platform's logging capabilities.
    /// </summary>
    public class LogSetup : IComponentSetup
    {
        public void Initialize(IMvxIoCProvider ioc)
        {
            var config = new LoggingConfiguration();
            // Lines read like 14:03:07 Info@5 message: time, level name, thread id, then text; the
            // backslash escapes the colon inside the date format.
            config.AddTarget(new ConsoleTarget("console")
            {
                Layout = "${date:format=HH\\:mm\\:ss} ${level:format=Name}@${threadid} ${message}"
            });

            config.AddRule(LogLevel.Trace, LogLevel.Fatal, "console");

            LogManager.Configuration = config;
        }
    }
}
