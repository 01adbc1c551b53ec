/*
 * Bluetooth permission that chooses by Android version. Up to P (API 28) it uses MAUI's
 * LocationAlways, on Q and R (API 29–30) it uses LocationWhenInUse, and from S (API 31) it uses
 * the scan and connect runtime permissions listed below. Each of the four method overrides repeats
 * the same version split, so any change to the thresholds has to be made in all four.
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
    public class BluetoothPermission : BasePlatformPermission, IBluetoothPermission
    {
        public override (string androidPermission, bool isRuntime)[] RequiredPermissions
        {
            get
            {
                // Scan and connect are both runtime permissions, and from S they are requested
                // together through the base class.
                return new List<(string, bool)>
                {
                    (global::Android.Manifest.Permission.BluetoothScan, true),
                    (global::Android.Manifest.Permission.BluetoothConnect, true)
                }.ToArray();
            }
        }

        public override Task<PermissionStatus> CheckStatusAsync()
        {
            // For example, on API 29 the outer test passes and the inner test fails, so
            // LocationWhenInUse is used; on API 28 both tests pass, so LocationAlways is used.
            if (Build.VERSION.SdkInt <= BuildVersionCodes.R)
            {
                if (Build.VERSION.SdkInt <= BuildVersionCodes.P)
                {
                    return new LocationAlways().CheckStatusAsync();
                }
                return new LocationWhenInUse().CheckStatusAsync();
            }

            return base.CheckStatusAsync();
        }

        public override void EnsureDeclared()
        {
            if (Build.VERSION.SdkInt <= BuildVersionCodes.R)
            {
                if (Build.VERSION.SdkInt <= BuildVersionCodes.P)
                {
                    new LocationAlways().EnsureDeclared();
                }
                else
                {
                    new LocationWhenInUse().EnsureDeclared();
                }
            }
            else
            {
                // From S, only the scan and connect entries need to be declared.
                base.EnsureDeclared();
            }
        }

        public override Task<PermissionStatus> RequestAsync()
        {
            if (Build.VERSION.SdkInt <= BuildVersionCodes.R)
            {
                if (Build.VERSION.SdkInt <= BuildVersionCodes.P)
                {
                    return new LocationAlways().RequestAsync();
                }
                return new LocationWhenInUse().RequestAsync();
            }

            return base.RequestAsync();
        }

        public override bool ShouldShowRationale()
        {
            if (Build.VERSION.SdkInt <= BuildVersionCodes.R)
            {
                if (Build.VERSION.SdkInt <= BuildVersionCodes.P)
                {
                    return new LocationAlways().ShouldShowRationale();
                }
                return new LocationWhenInUse().ShouldShowRationale();
            }
            return base.ShouldShowRationale();
        }
    }
}
