using System;
using System.Linq;
using Android.Locations;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Torvitec.App.Core.Services;
using Torvitec.Core;
using Java.Interop;
using Java.Lang;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;

namespace Torvitec.App.Android.Services
{
    /// <summary>
    /// Microsoft Essentials based <see cref="IDeviceInfoService"/> implementation for Android.
    /// </summary>
    public class AndroidEssentialsDeviceInfoService : EssentialsDeviceInfoService
    {
        #region Private fields

        /// <summary>
        /// Peer members for android.os.Build, used to read the static SERIAL field directly through
        /// JNI.
        /// </summary>
        private static JniPeerMembers buildMembers = new XAPeerMembers("android/os/Build", typeof(global::Android.OS.Build));

        private static string GetSerialField()
        {
            try
            {
                // JNI field lookups take the form "name.signature". Any failure returns an empty
                // string, which makes UniqueId fall back to ANDROID_ID.
                var value = buildMembers.StaticFields.GetObjectValue("SERIAL.Ljava/lang/String;");
                return JNIEnv.GetString(value.Handle, JniHandleOwnership.TransferLocalRef);
            }
            catch
            {
                return string.Empty;
            }
        }

        private string _id;
        private LocationManager _locationManager;
        private global::Android.Content.Context _appContext;
        private readonly ILogger _logger;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="AndroidEssentialsDeviceInfoService"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        public AndroidEssentialsDeviceInfoService(ILogger logger)
        {
            Guard.NotNull(logger, nameof(logger));
            _logger = logger;
            _id = string.Empty;
            // The application context is captured once. The location manager is obtained from it
            // and reused for every geolocation check.
            _appContext = Microsoft.Maui.ApplicationModel.Platform.AppContext;
            _locationManager = (LocationManager)_appContext.GetSystemService(global::Android.Content.Context.LocationService);
        }

        #region Overrides

        /// <summary>
        /// Gets the providers that don't deserve mentioning.
        /// </summary>
        /// <remarks>
        /// "passive" and "local_database" are lower quality providers that provide
        /// locations that were determined through "other" means. So these don't likely
        /// reveal if the user actually has geolocation enabled.
        /// </remarks>
        private string[] IgnoredProviders => new[] {"passive", "local_database"};

        /// <summary>
        /// Gets the device unique identifier.
        /// </summary>
        protected override string UniqueId
        {
            get
            {
                // A non-blank id is cached for the lifetime of the instance. A blank result is
                // looked up again on the next read.
                if (!string.IsNullOrWhiteSpace(_id))
                {
                    return _id;
                }

                _id = GetSerialField();

                // A serial of Build.Unknown or "0" counts as no serial, and the ANDROID_ID from
                // secure settings is used instead.
                if (string.IsNullOrWhiteSpace(_id) || _id == Build.Unknown || _id == "0")
                {
                    try
                    {
                        // The current activity is preferred, and the application context is used
                        // when there is none.
                        var context = (global::Android.Content.Context)Microsoft.Maui.ApplicationModel.Platform.CurrentActivity ?? Microsoft.Maui.ApplicationModel.Platform.AppContext;
                        _id = Settings.Secure.GetString(context.ContentResolver, Settings.Secure.AndroidId);
                    }
                    catch (System.Exception ex)
                    {
                        // When this fails, the rejected serial value is returned, and it is cached
                        // unless it is blank.
                        _logger.LogWarning("DeviceInfo", "Unable to get id: " + ex.ToString());
                    }
                }

                return _id;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the device is a hardware device.
        /// </summary>
        protected override bool IsHardwareDevice =>
            !Build.Fingerprint.StartsWith("generic", StringComparison.InvariantCulture)
            && !Build.Fingerprint.StartsWith(Build.Unknown, StringComparison.InvariantCulture)
            && !Build.Model.Contains("google_sdk")
            && !Build.Model.Contains("Emulator")
            && !Build.Model.Contains("Android SDK built for x86")
            && !Build.Manufacturer.Contains("Genymotion")
            && !(Build.Brand.StartsWith("generic", StringComparison.InvariantCulture)
               && Build.Device.StartsWith("generic", StringComparison.InvariantCulture))
            && !(Build.Product.Equals("google_sdk", StringComparison.InvariantCulture));

        /// <summary>
        /// Gets a value indicating whether at least one information location provider is enabled for determining geo-positions.
        /// </summary>
        protected override bool IsGeolocatingEnabled =>
            _locationManager.GetProviders(false).ToArray()
                .Any(p => !IgnoredProviders.Contains(p) && _locationManager.IsProviderEnabled(p));

        /// <summary>
        /// Gets the timestamp at which the application was installed.
        /// </summary>
        /// <value>The timestamp at which the application was installed.</value>
        protected override DateTime InstallationTimestamp
        {
            get
            {
                global::Android.Content.Context appContext = _appContext;
                // FirstInstallTime counts milliseconds since the Unix epoch in UTC. For example,
                // 86,400,000 gives 1970-01-02 00:00 UTC.
                return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds((appContext.PackageManager?.GetPackageInfo(appContext.PackageName, global::Android.Content.PM.PackageInfoFlags.Attributions).FirstInstallTime).Value);
            }
        }

        /// <inheritdoc/>
        public override string Model => DeviceInfo.Model;

        /// <inheritdoc/>
        public override string Manufacturer => DeviceInfo.Manufacturer;

        /// <inheritdoc/>
        public override string Name => DeviceInfo.Name;

        /// <inheritdoc/>
        public override string VersionString => DeviceInfo.VersionString;

        /// <inheritdoc/>
        public override Version Version => DeviceInfo.Version;

        /// <inheritdoc/>
        public override Microsoft.Maui.Devices.DevicePlatform Platform => DeviceInfo.Platform;

        /// <inheritdoc/>
        public override DeviceIdiom Idiom => DeviceInfo.Idiom;

        /// <inheritdoc/>
        public override DeviceType DeviceType => DeviceInfo.DeviceType;

        /// <inheritdoc/>
        public override string PackageName => AppInfo.PackageName;

        /// <inheritdoc/>
        public override string BuildString => AppInfo.BuildString;

        /// <inheritdoc/>
        public override AppTheme RequestedTheme => AppInfo.RequestedTheme;

        /// <inheritdoc/>
        public override string DeviceVersionString => DeviceInfo.VersionString;

        #endregion
    }
}
