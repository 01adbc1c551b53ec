/*
 * Base broadcast receiver that forwards received broadcasts to a state-change observer and manages
 * its own registration with one activity at a time. Subclasses supply the intent filter and call
 * NotifyStateChanged from OnReceive.
 */
using System;
using Android.App;
using Android.Content;
using Torvitec.Core;

namespace Torvitec.App.Android.Services
{
    public abstract class StateChangingBroadcastReceiver : BroadcastReceiver
    {
        private IStateChangedObserver _observer;
        private Activity _registeredAtActivity;

        protected StateChangingBroadcastReceiver(IStateChangedObserver observer)
        {
            Guard.NotNull(observer, nameof(observer));
            _observer = observer;
        }
        protected StateChangingBroadcastReceiver(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected abstract IntentFilter GetIntentFilter();

        protected void NotifyStateChanged()
        {
            _observer?.NotifyStateChanged();
        }


        public void Register(Activity activity)
        {
            Guard.NotNull(activity, nameof(activity));
            // Registering again first unregisters from the previous activity, so a second Register
            // moves the receiver instead of registering it twice.
            Unregister();

            _registeredAtActivity = activity;
            IntentFilter intentFilter = GetIntentFilter();
            activity.RegisterReceiver(this, intentFilter);
        }

        public void Unregister()
        {
            if (_registeredAtActivity == null) return;

            try
            {
                _registeredAtActivity.UnregisterReceiver(this);
            }
            catch (ObjectDisposedException) { /* Might be disposed, in that case everything is OK since unregistered */ }
            catch (Java.Lang.IllegalArgumentException) { /* Just in case its not registered yet */ }
            finally
            {
                // The field is cleared even when unregistering fails, so a later Unregister
                // returns immediately.
                _registeredAtActivity = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Once the observer is dropped, any later broadcast reaches no one.
            _observer = null;
            Unregister();
        }
    }
}
