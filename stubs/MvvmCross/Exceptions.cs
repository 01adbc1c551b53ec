// Stands in for MvvmCross (core): MvvmCross.Exceptions.
using System;
using System.Globalization;

namespace MvvmCross.Exceptions
{
    public class MvxException : Exception
    {
        public MvxException() { }

        public MvxException(string message) : base(message) { }

        public MvxException(string messageFormat, params object[] args)
            : base(string.Format(CultureInfo.InvariantCulture, messageFormat, args)) { }

        public MvxException(Exception innerException, string messageFormat, params object[] args)
            : base(string.Format(CultureInfo.InvariantCulture, messageFormat, args), innerException) { }
    }

    public class MvxIoCResolveException : MvxException
    {
        public MvxIoCResolveException(string message) : base(message) { }

        public MvxIoCResolveException(string messageFormat, params object[] args) : base(messageFormat, args) { }

        public MvxIoCResolveException(Exception innerException, string messageFormat, params object[] args)
            : base(innerException, messageFormat, args) { }
    }

    public static class MvxExceptionExtensions
    {
        // the message, type and stack of the exception and of each inner one
        public static string ToLongString(this Exception exception) => exception?.ToString() ?? string.Empty;
    }
}
