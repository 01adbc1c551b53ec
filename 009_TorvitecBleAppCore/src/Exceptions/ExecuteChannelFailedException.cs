/*
 * Exception for a failed channel execution that can carry an ErrorReport and a title.
 * TaskExceptionDisplay reads both interfaces it implements: IsRetryable decides whether the user
 * is offered a retry, and Title heads the confirm dialog or the background notification. The
 * overloads that take an ErrorException copy its Error into this exception.
 */
using System;
using Torvitec.App.Core.BlueConnect.Api;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Models;
using UTIL.StateReportHandling;

namespace Torvitec.BleApp.Core.Exceptions
{
    /// <summary>
    ///     This is an exception thrown when the execute channel operation fails.
    /// </summary>
    public class ExecuteChannelFailedException : Exception, IRetryableIndication, ITitled
    {
        public ErrorReport? Error { get; }

        public bool HasError => Error != null;

        /// <summary>
        /// True only when a report is present and its Code is 400; any other code, or no report,
        /// makes the failure non-retryable.
        /// </summary>
        public bool IsRetryable => HasError && Error.Code == 400;

        public ExecuteChannelFailedException(string message, Exception innerException = null) : base(message, innerException)
        {
        }

        public ExecuteChannelFailedException(string message, ErrorException? innerException)
            : this(message,
                innerException?.Error,
                innerException)
        {
        }

        /// <summary>
        /// The (Exception) cast selects the constructor taking an Exception. A bare null would also
        /// match the ErrorException, ErrorReport and title overloads, and the call would not
        /// compile.
        /// </summary>
        public ExecuteChannelFailedException(string message, ErrorReport? error) : this(message, (Exception) null)
        {
            Error = error;
        }

        public ExecuteChannelFailedException(string message, ErrorReport? error, Exception innerException) : this(message, innerException)
        {
            Error = error;
        }

        public ExecuteChannelFailedException(string message, string title, Exception innerException = null) : base(message, innerException)
        {
            Title = title;
        }

        public ExecuteChannelFailedException(string message, string title, ErrorException? innerException)
            : this(message, title,
                innerException?.Error,
                innerException)
        {
        }

        public ExecuteChannelFailedException(string message, string title, ErrorReport? error) : this(message,
            title, (Exception) null)
        {
            Error = error;
        }

        public ExecuteChannelFailedException(string message, string title, ErrorReport? error, Exception innerException) : this(message, title, innerException)
        {
            Error = error;
        }

        /// <summary>
        /// Set only by the constructors that take a title; the others leave it null.
        /// </summary>
        public string Title { get; }
    }
}
