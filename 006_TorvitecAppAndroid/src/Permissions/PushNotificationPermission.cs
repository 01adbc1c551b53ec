using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using Microsoft.Maui.ApplicationModel;
using static Microsoft.Maui.ApplicationModel.Permissions;
using Torvitec.App.Core.Services.Permissions;

namespace Torvitec.App.Android.Permissions
{
    /// <summary>
    /// Notification posting permission; it exists only from API 33, so below that it is
    /// reported as granted.
    /// </summary>
    public class PushNotificationPermission : BasePlatformPermission, IPushNotificationPermission
    {
        public override (string androidPermission, bool isRuntime)[] RequiredPermissions
        {
            get
            {
                return new List<(string, bool)>
                {
                    (global::Android.Manifest.Permission.PostNotifications, true)
                }.ToArray();
            }
        }

        /// <summary>
        /// These overrides delegate to the base platform permission from API 33 onwards.
        /// </summary>
        public override Task<PermissionStatus> CheckStatusAsync()
        {
            if (global::Android.OS.Build.VERSION.SdkInt < global::Android.OS.BuildVersionCodes.Tiramisu)
                return Task.FromResult(PermissionStatus.Granted);
            return base.CheckStatusAsync();
        }

        public override void EnsureDeclared()
        {
            base.EnsureDeclared();
        }

        public override Task<PermissionStatus> RequestAsync()
        {
            if (global::Android.OS.Build.VERSION.SdkInt < global::Android.OS.BuildVersionCodes.Tiramisu)
                return Task.FromResult(PermissionStatus.Granted);
            return base.RequestAsync();
        }
    }

}
