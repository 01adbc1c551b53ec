using System;

namespace Torvitec.App.Core.Threading
{
    /// <summary>
    /// A task provided by the platform. Cross-platform wrapper for iOS background tasks on AppKit, for example.
    /// </summary>
    public interface IPlatformTask : IDisposable
    {
        /// <summary>
        /// A token signaling to the task that it is to be cancelled. Cross-thread operation.
        /// </summary>
        System.Threading.CancellationToken CancellationToken { get; }
        
        /// <summary>
        /// The remaining time for the task. Exact scale differs between implementations.
        /// </summary>
        TimeSpan TimeRemaining { get; }
    }
}
