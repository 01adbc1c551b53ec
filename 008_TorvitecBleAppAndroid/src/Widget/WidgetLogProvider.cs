/*
 * Supplies MvvmCross with loggers that write every message to the console. Each lookup by type,
 * generic type or name creates a TestLogger holding that name. Its Log call formats the message
 * with the given parameters, then MessageFormatter prefixes a timestamp, the padded level and the
 * logger name, and appends any exception's type, message and stack trace. Context scopes are
 * accepted but not recorded.
 */
using System;
using System.Globalization;
using System.Text;
using MvvmCross.Logging;

namespace Torvitec.BleApp.Android.Widget
{
	public class WidgetLogProvider : IMvxLogProvider
	{
		private static String MessageFormatter(String loggerName, MvxLogLevel level, object message, Exception e)
		{
			var builder = new StringBuilder();
			builder.Append(DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss", CultureInfo.InvariantCulture));
			builder.Append(" ");
			// The brackets plus the upper-cased level are padded to eight characters, so "[INFO]"
			// gets two trailing spaces.
			builder.Append(("[" + level.ToString().ToUpper() + "]").PadRight(8));
			builder.Append("(" + loggerName + ") ");
			builder.Append(message);
			if (e != null)
			{
				builder.Append(Environment.NewLine).Append(e.GetType());
				builder.Append(Environment.NewLine).Append(e.Message);
				builder.Append(Environment.NewLine).Append(e.StackTrace);
			}
			return builder.ToString();
		}


		public IMvxLog GetLogFor(Type type)
		{
			// A logger for a type is named by the type's full, namespace-qualified name.
			return GetLogFor(type.FullName);
		}

		public IMvxLog GetLogFor<T>()
		{
			return GetLogFor(typeof(T));
		}

		public IMvxLog GetLogFor(string name)
		{
			return GetLogger(name);
		}

		protected static IMvxLog GetLogger(string name)
		{
			// A new logger is built on every call; none are cached.
			return new TestLogger(name);
		}

		public IDisposable OpenNestedContext(string message)
		{
			return new EmptyDisposable();
		}

		public IDisposable OpenMappedContext(string key, string value)
		{
			return new EmptyDisposable();
		}

		private class EmptyDisposable : IDisposable
		{
			public void Dispose()
			{
			}
		}

		public class TestLogger : IMvxLog
		{
			public TestLogger(string name)
			{
				_name = name;
			}

			public bool IsLogLevelEnabled(MvxLogLevel logLevel)
			{
				// Every level counts as enabled.
				return true;
			}

			public bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception,
				params object[] formatParameters)
			{
				if (messageFunc == null)
				{
					// With no message delegate nothing is written, yet success is still reported.
					return true;
				}

				Write(logLevel, string.Format(CultureInfo.InvariantCulture, messageFunc(), formatParameters),
					exception);
				return true;
			}

			protected void Write(MvxLogLevel logLevel, string message, Exception e = null)
			{
				string formattedMessage = WidgetLogProvider.MessageFormatter(_name, logLevel, message, e);
				Console.WriteLine(formattedMessage);
			}

			private readonly string _name;
		}
	}
}
