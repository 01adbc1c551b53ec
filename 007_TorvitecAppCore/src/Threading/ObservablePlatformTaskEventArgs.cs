using System;
using Torvitec.Core;

namespace Torvitec.App.Core.Threading
{
    /// <summary>
    /// Custom <see cref="EventArgs"/> that carries information about a platform task.
    /// </summary>
    public class ObservablePlatformTaskEventArgs : EventArgs
    {
        /// <summary>
        /// The factory associated with the platform task.
        /// </summary>
        public ObservablePlatformTaskFactory Factory { get; }

        /// <summary>
        /// Creates the event arguments for the given factory.
        /// </summary>
        /// <param name="factory">The factory associated with the platform task.</param>
        public ObservablePlatformTaskEventArgs(ObservablePlatformTaskFactory factory)
        {
            // Throws on null. Handlers get the factory rather than the task, for example to read
            // OngoingBackgroundTaskCount.
            Guard.NotNull(factory, nameof(factory));

            Factory = factory;
        }
    }
}
