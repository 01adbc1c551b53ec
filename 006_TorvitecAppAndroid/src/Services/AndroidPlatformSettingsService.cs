/*
 * Opens the system settings screen that lets the user turn on a platform service: location
 * sources, the Bluetooth enable request, or this app's details page. Every handled case starts an
 * activity and returns a task that has already completed with true. The result does not wait for
 * the user's choice and does not show whether the service was enabled.
 */
using System;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.Provider;
using Android.Locations;
using Android.Net;
using Torvitec.App.Core.Services;
using Torvitec.Core;
using Microsoft.Maui.ApplicationModel;
using Settings = Android.Provider.Settings;

namespace Torvitec.App.Android.Services
{
    /// <summary>
    /// Implements the <see cref="IPlatformSettingsService"/> for the Android platform.
    /// </summary>
    public class AndroidPlatformSettingsService : IPlatformSettingsService
    {
        /// <inheritdoc />
        public Task<bool> RequestEnableServiceAsync(PlatformServiceName service)
        {
            switch (service)
            {
                case PlatformServiceName.LocationService:
                    StartActivityForIntent(Settings.ActionLocationSourceSettings);
                    return Task.FromResult(true);
                
                case PlatformServiceName.Bluetooth:
                    StartActivityForIntent(BluetoothAdapter.ActionRequestEnable);
                    return Task.FromResult(true);

                case PlatformServiceName.AppSettings:
                    // The current activity's package name builds a package: URI, which points the
                    // details screen at this app.
                    Activity activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
                    using (var intent = new Intent(Settings.ActionApplicationDetailsSettings))
                    {
                        intent.AddCategory(Intent.CategoryDefault);
                        intent.SetData(global::Android.Net.Uri.Parse("package:" + activity.PackageName));
                        // These flags put the settings screen in its own task, remove it once the
                        // user leaves and keep it out of the recents list.
                        intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.NoHistory | ActivityFlags.ExcludeFromRecents);
                        activity.StartActivity(intent);
                    }
                    return Task.FromResult(true);
                
                default:
                    // Any enum value without a case, including an integer cast to the enum, throws
                    // instead of returning false.
                    throw new ArgumentOutOfRangeException(nameof(service),
                        $"The service name {service} is unknown to {this.GetType().Name}");
            }
        }

        private void StartActivityForIntent(string action)
        {
            Guard.NotNull(action, nameof(action));

            using (var intent = new Intent(action))
            {
                // This needs a current activity. Starting from an activity context is why this
                // intent carries no NewTask flag.
                Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.StartActivity(intent);
            }
        }
    }
}
