/*
 * Answers whether Bluetooth Low Energy can be used: whether the hardware supports it, whether it
 * is switched on and whether permissions are granted. Which permissions are checked depends on the
 * Android version. State changes reach subscribers through a broadcast receiver, which this object
 * creates once and registers against an activity. The receiver calls NotifyStateChanged, which
 * raises StateChanged. Dispose releases the receiver and clears the field, so a later registration
 * builds a new one.
 */
using System;
using Android;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.Core.Content;
using Torvitec.App.Core.Services;
using Torvitec.App.Android.Extensions.Content;
using Torvitec.Core;
using Context = Android.Content.Context;

namespace Torvitec.App.Android.Services
{
    public class AndroidBluetoothLowEnergyAvailabilityService : IBluetoothLowEnergyAvailabilityService, IDisposable, IStateChangedObserver
    {
        private readonly Context _context;
        private readonly BluetoothAdapter _adapter;

        public AndroidBluetoothLowEnergyAvailabilityService(Context context)
        {
            Guard.NotNull(context, nameof(context));
            _context = context;
            // The adapter is looked up once and is null when there is no BluetoothManager or no
            // adapter. IsAvailable and IsEnabled treat null as unavailable and disabled.
            _adapter = _context.GetSystemService<BluetoothManager>(Context.BluetoothService)?.Adapter;
        }

        public bool IsAvailable
            => _context.PackageManager?.HasSystemFeature(PackageManager.FeatureBluetoothLe) == true && _adapter != null;

        public bool IsEnabled => _adapter?.IsEnabled == true;

        /// <summary>
        /// On Android 11 (R) and earlier, Bluetooth scanning depends on location permissions. Newer
        /// versions use the dedicated Bluetooth permissions instead.
        /// </summary>
        public bool RequiresLocationServices => Build.VERSION.SdkInt <= BuildVersionCodes.R;

        public bool BluetoothPermissionsGranted
        {
            get
            {
                // Both permissions in the chosen pair must be granted; if either is missing, the
                // result is false.
                if (RequiresLocationServices)
                {
                    return ContextCompat.CheckSelfPermission(_context, Manifest.Permission.AccessCoarseLocation) ==
                           Permission.Granted &&
                           ContextCompat.CheckSelfPermission(_context, Manifest.Permission.AccessFineLocation) ==
                           Permission.Granted;
                }

                return ContextCompat.CheckSelfPermission(_context, Manifest.Permission.BluetoothConnect) ==
                       Permission.Granted &&
                       ContextCompat.CheckSelfPermission(_context, Manifest.Permission.BluetoothScan) ==
                       Permission.Granted;
            }
        }

        public event EventHandler StateChanged;

        public void RequestEnable()
        {
            using var enableRadioIntent = new Intent(BluetoothAdapter.ActionRequestEnable);
            // NewTask is required because the stored context need not be an activity.
            enableRadioIntent.AddFlags(ActivityFlags.NewTask);
            _context.StartActivity(enableRadioIntent);
        }

        private BluetoothAdapterStateChangedBroadcastReceiver _receiver;

        public void RegisterStateChangedReceiver(Activity activity)
        {
            // The receiver is created on first use and reused on later calls, with this object as
            // its observer.
            _receiver ??= new BluetoothAdapterStateChangedBroadcastReceiver(this);
            _receiver.Register(activity);
        }

        public void NotifyStateChanged() => StateChanged?.Invoke(this, EventArgs.Empty);

        public void Dispose()
        {
            _receiver?.Dispose();
            _receiver = null;
        }
    }
}
