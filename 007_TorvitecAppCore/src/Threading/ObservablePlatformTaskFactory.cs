using System;
using System.Collections.Generic;

namespace Torvitec.App.Core.Threading
{
    /// <summary>
    /// Tracks every task it hands out and raises events when one starts and when one finishes.
    /// </summary>
    public class ObservablePlatformTaskFactory : IPlatformTaskFactory
    {
        private readonly IList<IPlatformTask> _backgroundTasks = new List<IPlatformTask>();

        /// <summary>
        /// Triggered when a new background task has been started.
        /// </summary>
        public event EventHandler<ObservablePlatformTaskEventArgs> BackgroundTaskStarted;

        /// <summary>
        /// Triggered when an ongoing background task has been finished.
        /// </summary>
        public event EventHandler<ObservablePlatformTaskEventArgs> BackgroundTaskFinished;

        /// <summary>
        /// Gets the number of ongoing background tasks.
        /// </summary>
        public int OngoingBackgroundTaskCount => _backgroundTasks.Count;

        /// <inheritdoc />
        public IPlatformTask StartNewBackgroundTask()
        {
            var task = NewPlatformTask();
            lock (_backgroundTasks)
            {
                _backgroundTasks.Add(task);
            }

            // Raised after the lock is released, so a handler that starts or disposes tasks
            // doesn't run while this thread holds the list lock.
            BackgroundTaskStarted?.Invoke(this, new ObservablePlatformTaskEventArgs(this));
            return task;
        }

        /// <summary>
        /// An override must return a task that calls NotifyDisposed when disposed. Otherwise the
        /// task stays counted and BackgroundTaskFinished is never raised.
        /// </summary>
        protected virtual IPlatformTask NewPlatformTask()
        {
            return new ObservablePlatformTask(this);
        }

        public void NotifyDisposed(IPlatformTask task)
        {
            bool isRemoved;
            lock (_backgroundTasks)
            {
                isRemoved = _backgroundTasks.Remove(task);
            }

            // Only a task that was still listed raises the event. A second dispose, or a task from
            // elsewhere, raises nothing.
            if (isRemoved)
            {
                BackgroundTaskFinished?.Invoke(this, new ObservablePlatformTaskEventArgs(this));
            }
        }
    }
}
