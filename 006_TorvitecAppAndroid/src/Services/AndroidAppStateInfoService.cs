/*
 * Reports the app's lifecycle state on Android. Foreground status is read from the importance the
 * system assigns to this process, while the other two flags return fixed values.
 */
using Android.App;
using Torvitec.App.Core.Services;

namespace Torvitec.App.Android.Services
{
    /// <summary>
    /// Provides state information about the app's lifecycle.
    /// </summary>
    public class AndroidAppStateInfoService : BaseAppStateInfoService
    {
        /// <inheritdoc />
        public override bool IsRunningInForeground
        {
            get
            {
                using (var processInfo = new ActivityManager.RunningAppProcessInfo())
                {
                    // GetMyMemoryState fills the supplied object with this process's details. The
                    // object is disposed after reading.
                    ActivityManager.GetMyMemoryState(processInfo);
                    // A Visible process counts as foreground too, so a visible but unfocused
                    // activity still yields true.
                    return processInfo.Importance == Importance.Foreground ||
                           processInfo.Importance == Importance.Visible;
                }
            }
        }

        /// <inheritdoc />
        public override bool IsApplicationStateActive => false;

        /// <inheritdoc />
        public override bool IsPlayServiceAvailable => true;
    }
}
