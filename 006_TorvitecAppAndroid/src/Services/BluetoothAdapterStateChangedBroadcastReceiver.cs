/*
 * Listens for Bluetooth adapter state broadcasts and passes on only the settled On and Off states.
 * The filter from GetIntentFilter selects the adapter state-change action.
 */
using System;
using Android;
using Android.Bluetooth;
using Android.Content;
using Android.Runtime;

namespace Torvitec.App.Android.Services
{
    public class BluetoothAdapterStateChangedBroadcastReceiver : StateChangingBroadcastReceiver
    {
        public BluetoothAdapterStateChangedBroadcastReceiver(IStateChangedObserver observer) : base(observer)
        {
        }

        /// <summary>
        /// Used by the Java interop layer to wrap an existing Java object.
        /// </summary>
        protected BluetoothAdapterStateChangedBroadcastReceiver(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override void OnReceive(Context context, Intent intent)
        {
            if (intent == null)
            {
                return;
            }

            // A missing extra defaults to 0, which matches neither On nor Off, so it is ignored.
            // Transitional states such as TurningOn are skipped as well.
            var state = (State) intent.GetIntExtra(BluetoothAdapter.ExtraState, 0);
            if (state == State.On || state == State.Off)
            {
                NotifyStateChanged();
            }
        }

        protected override IntentFilter GetIntentFilter()
        {
            return new IntentFilter(BluetoothAdapter.ActionStateChanged);
        }
    }
}
