/*
 * Shared constants for foreground scanning: a notification id, several action strings and a
 * default channel name.
 */
namespace Torvitec.BleApp.Android.Services
{
    public static class ForegroundScanConstants
    {
        public const int SERVICE_RUNNING_NOTIFICATION_ID = 10000;

        /// <summary>
        /// Each action string and the channel name is this prefix plus a suffix, so editing it
        /// changes them all.
        /// </summary>
        private const string ACTION_BASE = "torvitec.bleapp.android.";
        public const string ACTION_START_SERVICE = ACTION_BASE + "START_SERVICE";
        public const string ACTION_STOP_SERVICE = ACTION_BASE + "STOP_SERVICE";
        public const string ACTION_PAUSE_SERVICE = ACTION_BASE + "PAUSE_SERVICE";
        public const string ACTION_RESUME_SERVICE = ACTION_BASE + "RESUME_SERVICE";
        public const string ACTION_MAIN_ACTIVITY = ACTION_BASE + "MAIN_ACTIVITY";

        public const string DEFAULT_CHANNEL = ACTION_BASE + "default";
    }
}
