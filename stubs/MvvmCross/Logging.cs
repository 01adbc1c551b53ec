// Stands in for MvvmCross (core): MvvmCross.Logging, the MvvmCross log interfaces, handed to
// Microsoft.Extensions.Logging.
using System;
using System.Globalization;
using Microsoft.Extensions.Logging;

namespace MvvmCross.Logging
{
    public enum MvxLogLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }

    /// <summary>
    /// Only None and NLog are listed in this stub; the MvvmCross enum names further log providers,
    /// such as Serilog and Console.
    /// </summary>
    public enum MvxLogProviderType
    {
        None,
        NLog
    }

    public interface IMvxLog
    {
        bool IsLogLevelEnabled(MvxLogLevel logLevel);
        bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters);
    }

    public interface IMvxLogProvider
    {
        IMvxLog GetLogFor(Type type);
        IMvxLog GetLogFor<T>();
        IMvxLog GetLogFor(string name);
        IDisposable OpenNestedContext(string message);
        IDisposable OpenMappedContext(string key, string value);
    }

    /// <summary>Gives MvvmCross logs that write to loggers of a Microsoft.Extensions.Logging factory.</summary>
    public class MvxLogProvider : IMvxLogProvider
    {
        private readonly ILoggerFactory _loggerFactory;

        public MvxLogProvider(ILoggerFactory loggerFactory)
        {
            _loggerFactory = loggerFactory;
        }

        public IMvxLog GetLogFor(Type type) => GetLogFor(type.FullName);
        public IMvxLog GetLogFor<T>() => GetLogFor(typeof(T));
        public IMvxLog GetLogFor(string name) => new MvxLog(_loggerFactory.CreateLogger(name));
        public IDisposable OpenNestedContext(string message) => _loggerFactory.CreateLogger("Mvx").BeginScope(message);
        public IDisposable OpenMappedContext(string key, string value) => _loggerFactory.CreateLogger("Mvx").BeginScope($"{key}={value}");
    }

    public class MvxLog : IMvxLog
    {
        private readonly ILogger _logger;

        public MvxLog(ILogger logger)
        {
            _logger = logger;
        }

        private static LogLevel ToLogLevel(MvxLogLevel level) => level switch
        {
            MvxLogLevel.Trace => LogLevel.Trace,
            MvxLogLevel.Debug => LogLevel.Debug,
            MvxLogLevel.Info => LogLevel.Information,
            MvxLogLevel.Warn => LogLevel.Warning,
            MvxLogLevel.Error => LogLevel.Error,
            _ => LogLevel.Critical
        };

        public bool IsLogLevelEnabled(MvxLogLevel logLevel) => _logger.IsEnabled(ToLogLevel(logLevel));

        public bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters)
        {
            var level = ToLogLevel(logLevel);
            if (!_logger.IsEnabled(level))
                return false;
            if (messageFunc == null)
                return true;

            var message = messageFunc();
            if (formatParameters != null && formatParameters.Length > 0)
            {
                try { message = string.Format(CultureInfo.InvariantCulture, message, formatParameters); }
                catch (FormatException) { }
            }
            _logger.Log(level, 0, message, exception, (state, _) => state);
            return true;
        }
    }

    public static class MvxLogExtensions
    {
        public static IMvxLog GetLogFor(this IMvxLogProvider provider, object owner) => provider.GetLogFor(owner.GetType());

        private static void Write(IMvxLog log, MvxLogLevel level, string message, Exception exception, object[] args)
            => log.Log(level, () => message, exception, args);

        public static void Trace(this IMvxLog log, string message, params object[] args) => Write(log, MvxLogLevel.Trace, message, null, args);
        public static void Debug(this IMvxLog log, string message, params object[] args) => Write(log, MvxLogLevel.Debug, message, null, args);
        public static void Info(this IMvxLog log, string message, params object[] args) => Write(log, MvxLogLevel.Info, message, null, args);
        public static void Warn(this IMvxLog log, string message, params object[] args) => Write(log, MvxLogLevel.Warn, message, null, args);
        public static void Error(this IMvxLog log, string message, params object[] args) => Write(log, MvxLogLevel.Error, message, null, args);
        public static void Fatal(this IMvxLog log, string message, params object[] args) => Write(log, MvxLogLevel.Fatal, message, null, args);
        public static void ErrorException(this IMvxLog log, string message, Exception exception, params object[] args)
            => Write(log, MvxLogLevel.Error, message, exception, args);
    }
}
