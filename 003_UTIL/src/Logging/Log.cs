using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;

using UTIL.DependencyService;
using UTIL.Debug;

namespace UTIL.Logging
{
    public class Log
    {
        /// <summary>
        /// A plain static field read on every write, so changing it affects all later messages on
        /// every thread.
        /// </summary>
        public static LogLevel ActiveLevel = LogLevel.VERBOSE;

        //If set to true any log message will be prefixed with the caller(file) and linenumber
        public static Boolean ShowCaller = true;


        private static IDebugConsole console;

        static Log()
        {
            try
            {
                // Only NullReferenceException switches to the fallback; any other exception
                // escapes as a TypeInitializationException on first use of Log.
                console = DependencyService.DependencyService.Get<IDebugConsole>();
            }
            catch (NullReferenceException)
            {
                console = new FallbackConsole();
                // The console is assigned before this Warn call, so this call, made from inside
                // the static constructor, writes through the fallback.
                Log.Warn("No native implementation for IDebugConsole found! (Using Fallback with minimum feature set...)");
            }
        }

        public static void Verbose(string message, [CallerFilePath] string callerName = "", [CallerLineNumber] int lineNumber = -1)
        {
            _WriteInternal(LogLevel.VERBOSE, message, callerName, lineNumber);
        }

        public static void Debug(string message, [CallerFilePath] string callerName = "", [CallerLineNumber] int lineNumber = -1)
        {
            _WriteInternal(LogLevel.DEBUG, message, callerName, lineNumber);
        }

        public static void Info(string message, [CallerFilePath] string callerName = "", [CallerLineNumber] int lineNumber = -1)
        {
            _WriteInternal(LogLevel.INFO, message, callerName, lineNumber);
        }

        public static void Warn(string message, [CallerFilePath] string callerName = "", [CallerLineNumber] int lineNumber = -1)
        {
            _WriteInternal(LogLevel.WARN, message, callerName, lineNumber);
        }

        public static void Error(string message, [CallerFilePath] string callerName = "", [CallerLineNumber] int lineNumber = -1)
        {
            _WriteInternal(LogLevel.ERROR, message, callerName, lineNumber);
        }

        public static void WTF(string message, [CallerFilePath] string callerName = "", [CallerLineNumber] int lineNumber = -1)
        {
            _WriteInternal(LogLevel.WTF, message, callerName, lineNumber);
        }


        public static void Write(LogLevel level, string message, [CallerFilePath] string callerName = "", [CallerLineNumber] int lineNumber = -1)
        {
            _WriteInternal(level, message, callerName, lineNumber);
        }

        /////////////////
        //Private Methods
        ///

        public static bool CanLog(LogLevel level)
        {
            // A level passes when it compares at or above ActiveLevel in the LogLevel ordering.
            return level >= ActiveLevel;
        }

        private static void _WriteInternal(LogLevel level, string message, string caller, int lineNumber)
        {
            if (CanLog(level))
            {
                string formattedMessage = buildMessage(level, message, caller, lineNumber);
                // The tag is always the literal "TAG".
                console.WriteLine(tag: "TAG", formattedMessage, level);
            }
        }

        private static string buildMessage(LogLevel level, string message, string callerName = "", int lineNumber = -1)
        {
            String formattedMessage = "";
            formattedMessage += $"ThreadID: {Thread.CurrentThread.ManagedThreadId} - ";
            if (ShowCaller)
            {
                //if our caller is empty just replace with ??
                if (callerName == "")
                {
                    callerName = "??";
                }
                else
                {
                    //Cross Plattform
                    Regex r = new Regex(@"[\/\\]");
                    // Splitting on both separators keeps only the file name for Windows or Unix
                    // paths, e.g. C:\src\Log.cs becomes Log.cs.
                    callerName = r.Split(callerName).LastOrDefault();
                }

                // A negative line, the default when none is supplied, prints as ??.
                string printLineNumber = lineNumber < 0 ? "??" : "" + lineNumber;
                formattedMessage += "<" + callerName + ":" + printLineNumber + "> ";
            }
            // The result looks like "ThreadID: 5 - <Log.cs:42> message".
            return formattedMessage + message;
        }
    }
}
