using System;
using Android.App;
using Torvitec.App.Core.Messages;
using Torvitec.App.Core.Services;
using Torvitec.Core;
using MvvmCross.Plugin.Messenger;

namespace Torvitec.App.Android.Services
{
    /// <summary>
    /// Implements a location service availability state receiver for the Android platform.
    /// </summary>
    public class AndroidLocationAvailabilityService : IDisposable, IStateChangedObserver
    {
        /// <summary>
        /// Availability changes are published as LocationServiceAvailabilityChangedMessage, so
        /// subscribers need no reference to this service.
        /// </summary>
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// Created on first registration and reset to null by Dispose. A registration after Dispose
        /// therefore builds a new receiver.
        /// </summary>
        private LocationServiceStateChangedBroadcastReceiver _receiver;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="AndroidLocationAvailabilityService"/>.
        /// </summary>
        /// <param name="messenger">The <see cref="IMvxMessenger"/>.</param>
        public AndroidLocationAvailabilityService(IMvxMessenger messenger)
        {
            Guard.NotNull(messenger, nameof(messenger));
            _messenger = messenger;
        }

        /// <summary>
        /// Begins observing the location service availability states.
        /// </summary>
        /// <param name="activity">The activity.</param>
        public void RegisterStateChangedReceiver(Activity activity)
        {
            // The same receiver instance is registered again for each activity passed in.
            _receiver ??= new LocationServiceStateChangedBroadcastReceiver(this);
            _receiver.Register(activity);
        }
        
        /// <inheritdoc />
        public void NotifyStateChanged() => _messenger.Publish(new LocationServiceAvailabilityChangedMessage(this));

        /// <inheritdoc />
        public void Dispose()
        {
            _receiver?.Dispose();
            _receiver = null;
        }
    }
}
