/*
 * Contract for managing wearable devices: discover them asynchronously, activate one, send
 * messages or files to a device, and expose separate lists of active and inactive wearables.
 * Activation, deactivation, errors and incoming messages are reported through events.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using HAL.Wearable.Events;

namespace HAL.Wearable
{
    public interface IWearableAdapter
    {

        event EventHandler<WearableEventArgs> OnWearableActivated;

        event EventHandler<WearableEventArgs> OnWearableDeactivated;

        event EventHandler<WearableEventArgs> OnWearableErrorReceived;

        event EventHandler<WearableMessageReceivedEventArgs> OnWearableMessageReceived;

        IList<IWearableDevice> ActiveWearables { get; }

        IList<IWearableDevice> InActiveWearables { get; }

        void ActivateWearable(IWearableDevice wearable);

        void SendMessage(IWearableDevice wearable, string message);

        void SendFile(IWearableDevice wearable, Uri path, Dictionary<string, object> metadata = null);

        /// <summary>
        /// This overload names no wearable; as in the other overload, metadata defaults to null.
        /// </summary>
        void SendFile(Uri path, Dictionary<string, object> metadata = null);

        Task DiscoverWearablesAsync();
    }
}
