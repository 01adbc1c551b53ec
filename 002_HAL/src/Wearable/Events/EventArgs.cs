using HAL.Wearable.WatchSession;

namespace HAL.Wearable.Events
{
    /// <summary>
    ///     Message arguments for wearable events
    /// </summary>
    public class WearableEventArgs
    {
        /// <summary>
        ///     Constructor for an WearableEventArgs
        /// </summary>
        public WearableEventArgs(IWearableDevice wearable, IWearableError wearableError = null)
        {
            // wearableError defaults to null, so a null WearableError means the event carries no
            // error. Both values are stored as given, without checks.
            Wearable = wearable;
            WearableError = wearableError;
        }

        /// <summary>
        /// The wearable device
        /// </summary>
        /// <returns>wearable device</returns>
        public IWearableDevice Wearable { get; }

        /// <summary>
        /// An optional wearable error
        /// </summary>
        public IWearableError WearableError { get; }
    }

    /// <summary>
    /// Wearable message received event args
    /// </summary>
    public class WearableMessageReceivedEventArgs
    {
        /// <summary>
        ///     Constructor for an WearableMessageReceivedEventArgs
        /// </summary>
        public WearableMessageReceivedEventArgs(IWatchRequest request)
        {
            // The request is stored as given, without a null check.
            AppRequest = request;
        }

        /// <summary>
        /// The messages application request
        /// </summary>
        /// <returns>the messages application request</returns>
        public IWatchRequest AppRequest { get; }
    }
}
