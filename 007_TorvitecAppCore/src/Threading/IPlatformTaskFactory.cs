using System;

namespace Torvitec.App.Core.Threading
{
    /// <summary>
    /// An interface to get platform-specific background tasks independent from the underlying platform.
    /// </summary>
    public interface IPlatformTaskFactory
    {
        /// <summary>
        /// Indicates that a background task has been started. Cross-thread operation.
        /// </summary>
        event EventHandler<ObservablePlatformTaskEventArgs> BackgroundTaskStarted;
        
        /// <summary>
        /// Indicates that a background task has finished. Cross-thread operation.
        /// </summary>
        event EventHandler<ObservablePlatformTaskEventArgs> BackgroundTaskFinished;

        /// <summary>
        /// The number of currently ongoing background tasks. Cross-thread operation.
        /// </summary>
        int OngoingBackgroundTaskCount { get; }

        /// <summary>
        /// Starts a new background task.
        /// </summary>
        /// <remarks>
        /// The implementing class is responsible for starting and terminating the platform-specific implementation of the background task, i.e. for
        /// starting the task when StartNewBackgroundTask() is called and terminating it when the returned IPlatformTask is disposed.
        /// </remarks>
        IPlatformTask StartNewBackgroundTask();
    }
}
