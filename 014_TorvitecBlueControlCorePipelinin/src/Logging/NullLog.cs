using System;
using MvvmCross.Logging;

namespace Torvitec.App.Core.Logging
{
    /// <summary>
    /// Log that writes nothing; a pipeline built without UseLogger logs to it.
    /// </summary>
    public class NullLog : IMvxLog
    {
        public bool IsLogLevelEnabled(MvxLogLevel logLevel) => false;

        public bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters) => false;
    }
}
