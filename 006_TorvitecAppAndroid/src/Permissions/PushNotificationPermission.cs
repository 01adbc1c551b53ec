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
    /// Notification posting permission; it exists only from API 33, and this class applies no
    /// version branch of its own.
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
        /// These overrides only delegate, so they behave exactly like the base platform permission.
        /// </summary>
        public override Task<PermissionStatus> CheckStatusAsync()
        {
            return base.CheckStatusAsync();
        }

        public override void EnsureDeclared()
        {
            base.EnsureDeclared();
        }

        public override Task<PermissionStatus> RequestAsync()
        {
            return base.RequestAsync();
        }
    }

}
