using System.Threading;

namespace Torvitec.App.Core.Threading
{
    /// <summary>
    /// Extension methods for the <see cref="CancellationToken"/> struct.
    /// </summary>
    public static class CancellationTokenExtensions
    {
        /// <summary>
        /// Links two tokens to each other so that a cancellation in either of them results in aborting the other one as well.
        /// </summary>
        /// <param name="a">One of both cancellation tokens.</param>
        /// <param name="b">The other one of both cancellation tokens.</param>
        /// <returns>A new, linked cancellation token that merges the cancellation state of both.</returns>
        public static CancellationToken LinkWith(this CancellationToken a, CancellationToken b)
        {
            // The returned token is cancelled when a or b is cancelled. Cancelling a does not
            // cancel b, and cancelling b does not cancel a. Once cancelled, the linked source is
            // disposed, which takes its registrations off a and b.
            var source = CancellationTokenSource.CreateLinkedTokenSource(a, b);
            source.Token.Register(source.Dispose);
            return source.Token;
        }
    }
}
