using System;
using System.Threading;

namespace Torvitec.App.Core.Timers
{
    /// <summary>
    /// A simple struct representing an ongoing scheduling task that can be cancelled any time. Repeated cancellations are simply ignored.
    /// </summary>
    public struct ScheduleToken : IEquatable<ScheduleToken>
    {
        /// <summary>
        /// Null in default(ScheduleToken). Then Cancel does nothing, GetHashCode is 0, and all such
        /// tokens compare equal.
        /// </summary>
        private readonly CancellationTokenSource _source;

        internal ScheduleToken(CancellationTokenSource source)
        {
            _source = source;
        }

        /// <summary>
        /// Cancels the ongoing scheduling task.
        /// </summary>
        public void Cancel()
        {
            // Calling this more than once is harmless, because cancelling an already cancelled
            // source has no further effect.
            _source?.Cancel();
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return obj is ScheduleToken && Equals((ScheduleToken) obj);
        }

        /// <inheritdoc />
        public bool Equals(ScheduleToken other)
        {
            // Compares the source by reference, so two tokens are equal only when created from the
            // same schedule call.
            return _source == other._source;
        }

        /// <summary>
        /// Typed equality operator.
        /// </summary>
        /// <param name="a">A schedule token to compare with the other one.</param>
        /// <param name="b">Another schedule token to compare with the other one.</param>
        /// <returns>True if a equals b, false otherwise.</returns>
        public static bool operator ==(ScheduleToken a, ScheduleToken b)
        {
            return a.Equals(b);
        }

        /// <summary>
        /// Typed inequality operator.
        /// </summary>
        /// <param name="a">A schedule token to compare with the other one.</param>
        /// <param name="b">Another schedule token to compare with the other one.</param>
        /// <returns>True if a does not equal b, false otherwise.</returns>
        public static bool operator !=(ScheduleToken a, ScheduleToken b)
        {
            return !a.Equals(b);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return _source?.GetHashCode() ?? 0;
        }
    }
}
