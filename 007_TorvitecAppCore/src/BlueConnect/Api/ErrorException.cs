using System;
using Torvitec.Core;
using UTIL.StateReportHandling;

namespace Torvitec.App.Core.BlueConnect.Api
{
    /// <summary>
    /// Carries the error report a device answered a request with.
    /// </summary>
    public class ErrorException : Exception
    {
        public ErrorException(ErrorReport error) : base(error?.Message)
        {
            Guard.NotNull(error, nameof(error));
            Error = error;
        }

        public ErrorReport Error { get; }
    }
}
