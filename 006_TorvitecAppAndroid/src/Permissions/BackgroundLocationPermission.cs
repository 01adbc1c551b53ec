/*
 * Background location permission that uses the platform's background-location entry from Android
 * 10 (Q). Below Q it falls back to MAUI's LocationAlways permission for status, requests and
 * rationale.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using Microsoft.Maui.ApplicationModel;
using static Microsoft.Maui.ApplicationModel.Permissions;
using Torvitec.App.Core.Services.Permissions;

namespace Torvitec.App.Android.Permissions
{
    public class BackgroundLocationPermission : BasePlatformPermission, IBackgroundLocationPermission
    {
        public override (string androidPermission, bool isRuntime)[] RequiredPermissions
        {
            get
            {
                // Holds one runtime permission; the list is built again on each read.
                return new List<(string, bool)>
                {
                    (global::Android.Manifest.Permission.AccessBackgroundLocation, true)
                }.ToArray();
            }
        }

        public override Task<PermissionStatus> CheckStatusAsync()
        {
            // Before Q there is no separate background location permission, so LocationAlways is
            // used instead.
            if (Build.VERSION.SdkInt < BuildVersionCodes.Q)
            {
                return new LocationAlways().CheckStatusAsync();
            }

            return base.CheckStatusAsync();
        }

        public override void EnsureDeclared()
        {
            // The background entry is checked only from Q, but LocationAlways is checked on every
            // version, so from Q onward the manifest has to declare both.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
            {
                base.EnsureDeclared();
            }

            new LocationAlways().EnsureDeclared();
        }

        public override Task<PermissionStatus> RequestAsync()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.Q)
            {
                return new LocationAlways().RequestAsync();
            }

            return base.RequestAsync();
        }

        public override bool ShouldShowRationale()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.Q)
            {
                return new LocationAlways().ShouldShowRationale();
            }

            return base.ShouldShowRationale();
        }
    }
}
