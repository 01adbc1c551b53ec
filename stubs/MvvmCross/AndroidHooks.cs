// Stands in for MvvmCross (core): MvvmCross.Binding's binding log.
using System;
using MvvmCross.Logging;

namespace MvvmCross.Binding
{
    public static class MvxBindingLog
    {
        public static void Trace(string message, params object[] args)
        {
            if (Mvx.IoCProvider?.TryResolve<IMvxLogProvider>(out var logProvider) == true)
                logProvider.GetLogFor("MvxBind").Trace(message, args);
        }
    }
}

