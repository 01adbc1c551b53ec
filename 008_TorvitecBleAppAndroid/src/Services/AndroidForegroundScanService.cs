/*
 * Runs BLE device scanning inside an Android foreground service so it continues in the background.
 * OnCreate resolves the logger, creates the notification channel where supported, and puts the
 * service in the foreground with an ongoing notification. Tapping that notification opens the
 * appliance list, and its action sends the stop command. OnStartCommand dispatches on the intent
 * action to start, stop, pause or resume scanning. StartScan and StopScan are guarded by the
 * isScanning flag, which IsStarted exposes, and the scan runs while the disposable from
 * ScanForDevices is held.
 */
using System;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using AndroidX.Core.App;
using Torvitec.BleApp.Android.Activities;
using Torvitec.App.Android.Platform;
using Torvitec.BleApp.Core;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;
using Microsoft.AppCenter.Crashes;
using MvvmCross;
using MvvmCross.Logging;

namespace Torvitec.BleApp.Android.Services
{
    [global::Android.App.Service]
    public class AndroidForegroundScanService : Service, IForegroundScannerService
    {
        /// <summary>
        /// Set only by StartScan, and cleared by StopScan and OnDestroy.
        /// </summary>
        private bool isScanning;
        private IDeviceScannerService _deviceScanner;
        private IMvxLog _log;
        /// <summary>
        /// StopScan disposes this handle to end the running scan.
        /// </summary>
        private IDisposable _scanListener;

        #region Service

      public override void OnCreate()
      {
         // Any exception during creation is reported to App Center and then swallowed, so the
         // service is not torn down.
         try
         {
            base.OnCreate();

            _log = Mvx.IoCProvider.Resolve<IMvxLog>();
            _log.NotNull(nameof(_log));

            // The channel must exist before RegisterForegroundService posts a notification naming
            // the same channel id.
            if (SystemCapabilities.HasNotificationChannels)
            {
               CreateNotificationChannel();
            }

            RegisterForegroundService();
         }
         catch (Exception e)
         {
            Crashes.TrackError(e);
         }
      }

      /// <summary>
      /// A restart with no intent or an intent with no action matches no branch. Unknown actions are
      /// ignored.
      /// </summary>
      public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
      {
            if (intent?.Action == "torvitec.bleapp.android.START_SERVICE")
            {
                // A repeated START only logs, so no second scan is begun.
                if (isScanning)
                {
                    _log.Debug("Foreground service has already been started.");
                }
                else
                {
                    StartScan();
                    _log.Debug("Foreground service started.");
                }
            }
            else if (intent?.Action == "torvitec.bleapp.android.STOP_SERVICE")
            {
                // StopForeground(true) also removes the notification before the service stops
                // itself and the scan ends.
                StopForeground(true);
                StopSelf();
                StopScan();
                _log.Debug("Foreground service has been stopped.");
            }
            else if (intent?.Action == "torvitec.bleapp.android.PAUSE_SERVICE")
            {
                // Pause ends only the scan. The service and its notification stay in the
                // foreground.
                StopScan();
                _log.Debug("Foreground service has been paused.");
            }
            else if (intent?.Action == "torvitec.bleapp.android.RESUME_SERVICE")
            {
                StartScan();
                _log.Debug("Foreground service has been resumed.");
            }

            // This value is returned for every intent, including unmatched ones.
            // StickyCompatibility asks for a restart after the process is killed, but does not
            // guarantee that OnStartCommand runs again.
            return StartCommandResult.StickyCompatibility;
        }

      public override IBinder OnBind(Intent intent)
        {
         // Return null because this service doesn't support binding.
         return null;
        }

      public override void OnDestroy()
      {
         _log?.Debug("Foreground service will be destroyed.");
         // Clearing the flag makes IsStarted report false once the service is gone.
         isScanning = false;
         base.OnDestroy();
      }

        #endregion Service

        #region IForegroundScannerService

      /// <summary>
      /// Reflects the scan flag, which pause clears even while the service keeps running.
      /// </summary>
      public bool IsStarted => isScanning;

        #endregion IForegroundScannerService

        private void RegisterForegroundService()
        {
            // The notification is ongoing and low priority, uses a single zero-length vibration
            // and no sound, and carries only the stop action.
            var notification = new NotificationCompat.Builder(this, "torvitec.bleapp.android.default")
                .SetContentTitle(Strings.ForegroundNotificationTitle)
                .SetContentText(Strings.ForegroundNotificationText)
                .SetSmallIcon(Resource.Drawable.ic_notification_black)
                .SetContentIntent(MainActivityIntent)
                .SetPriority((int)NotificationPriority.Low)
                .SetOngoing(true)
                .SetVibrate(new long[] { 0L })
                .SetSound(null)
                .AddAction(StopServiceAction)
                .Build();

            // The foreground request-code value doubles as the notification id.
            StartForeground((int)PendingIntentRequestCode.ForegroundService, notification);
        }

        /// <summary>
        /// A new intent is built on every read. UpdateCurrent refreshes any existing PendingIntent
        /// that uses the same request code.
        /// </summary>
        private PendingIntent MainActivityIntent
        {
            get
            {
                var startupIntent = new Intent(this, typeof(ApplianceListActivity));
                startupIntent.SetAction("torvitec.bleapp.android.MAIN_ACTIVITY");
                startupIntent.SetFlags(ActivityFlags.SingleTop | ActivityFlags.ClearTask);

                var startupPendingIntent = PendingIntent.GetActivity(
                    this,
                    (int)PendingIntentRequestCode.Default,
                    startupIntent,
#pragma warning disable CA1416 // Plattformkompatibilität überprüfen
                    PendingIntentFlags.UpdateCurrent);
#pragma warning restore CA1416 // Plattformkompatibilität überprüfen
                return startupPendingIntent;
            }
        }

        private NotificationCompat.Action StopServiceAction =>
            CreateAction("torvitec.bleapp.android.STOP_SERVICE", Resource.Drawable.icn_exit, Strings.ForegroundNotificationStop);

        private NotificationCompat.Action PauseServiceAction =>
            CreateAction("torvitec.bleapp.android.PAUSE_SERVICE", Resource.Drawable.icn_exit, Strings.ForegroundNotificationPause);

        private NotificationCompat.Action ResumeServiceAction =>
            CreateAction("torvitec.bleapp.android.RESUME_SERVICE", Resource.Drawable.icn_exit, Strings.ForegroundNotificationResume);

        /// <summary>
        /// The intent targets this service's own type, so tapping the action delivers that action
        /// string to OnStartCommand. All actions share one request code but differ in action, which
        /// keeps their PendingIntents distinct.
        /// </summary>
        private NotificationCompat.Action CreateAction(string action, int icon, string text)
        {
            var stopIntent = new Intent(this, GetType());
            stopIntent.SetAction(action);
            var stopPendingIntent = PendingIntent.GetService(
                this,
                (int)PendingIntentRequestCode.Default,
                stopIntent,
                0);

            var builder = new NotificationCompat.Action.Builder(icon, text, stopPendingIntent);
            return builder.Build();
        }

        private void CreateNotificationChannel()
        {
            var name = Strings.ForegroundNotificationChannel;
            // Default importance, but vibration, sound and the launcher badge are all turned off
            // below.
            var importance = NotificationImportance.Default;
            var notificationChannel = new NotificationChannel("torvitec.bleapp.android.default", name, importance)
            {
                LockscreenVisibility = NotificationVisibility.Public
            };

            notificationChannel.EnableVibration(false);
            notificationChannel.SetSound(null, null);
            notificationChannel.SetShowBadge(false);

            var notificationManager = (NotificationManager)GetSystemService(NotificationService);
            notificationManager.CreateNotificationChannel(notificationChannel);
        }

        private void StartScan()
        {
            if (!isScanning)
            {
                // The scanner is resolved again on each start, and ScanForDevices returns the
                // disposable that StopScan later ends.
                _deviceScanner = Mvx.IoCProvider.Resolve<IDeviceScannerService>();
                _deviceScanner.NotNull(nameof(_deviceScanner));
                _scanListener = _deviceScanner?.ScanForDevices();
                isScanning = true;
            }
        }

        private void StopScan()
        {
            // The guard makes repeated STOP or PAUSE commands harmless.
            if (isScanning)
            {
                _deviceScanner = null;
                _scanListener?.Dispose();
                _scanListener = null;
                isScanning = false;
            }
        }
    }
}
