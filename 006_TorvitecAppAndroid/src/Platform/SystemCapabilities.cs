/*
 * Answers version-dependent feature questions by comparing the running SDK level with a minimum.
 * Notification channels and starting foreground services both require Oreo (API 26) or newer.
 */
using Android.OS;

namespace Torvitec.App.Android.Platform
{
    public static class SystemCapabilities
    {
        private static bool Is(BuildVersionCodes sdk)
        {
            return (int)Build.VERSION.SdkInt >= (int)sdk;
        }
        #region API Oreo
        public static bool IsOreoOrNewer => Is(BuildVersionCodes.O);
        public static bool HasNotificationChannels => IsOreoOrNewer;
        public static bool HasStartForegroundService => IsOreoOrNewer;
        #endregion
    }
}
