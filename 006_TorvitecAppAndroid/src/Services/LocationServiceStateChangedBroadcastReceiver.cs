/*
 * Receiver that notifies its observer whenever the system broadcasts a change to location
 * providers; the content of the intent is ignored.
 */
using System;
using Android.Content;
using Torvitec.Core;

namespace Torvitec.App.Android.Services
{
    public class LocationServiceStateChangedBroadcastReceiver : StateChangingBroadcastReceiver
    {
        private const string LocationProvidersChanged = "android.location.PROVIDERS_CHANGED";

        public LocationServiceStateChangedBroadcastReceiver(IStateChangedObserver observer) : base(observer) { }
        /// <summary>
        /// Runtime wrapping constructor. It sets no observer, so broadcasts received by such an
        /// instance notify no one.
        /// </summary>
        protected LocationServiceStateChangedBroadcastReceiver(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override void OnReceive(Context context, Intent intent)
        {
            NotifyStateChanged();
        }

        protected override IntentFilter GetIntentFilter()
        {
            return new IntentFilter(LocationProvidersChanged);
        }
    }
}
