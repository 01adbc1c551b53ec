/*
 * Adapts the static Xamarin.Essentials DeviceInfo and AppInfo classes to instance members, so
 * device and app details can be supplied through the IEssentialsDeviceInfoService and IDeviceInfo
 * interfaces. Each property reads the static value on every access, so nothing is cached and
 * results follow the live platform state. Several pairs return the same underlying value under two
 * names, such as VersionString and DeviceVersionString, or PackageName and AppPackageName.
 * Language is the only member with its own logic: it derives a display name from the current
 * thread's UI culture.
 */
using System;
using System.Globalization;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;

namespace Torvitec.BleApp.Core.Services.Common
{
    /// <inheritdoc cref="IEssentialsDeviceInfoService"/>
    public class EssentialsDeviceInfo : IEssentialsDeviceInfoService, IDeviceInfo
    {
        /// <inheritdoc cref="IEssentialsDeviceInfoService"/>
        public EssentialsDeviceInfo()
        { }

        /// <inheritdoc/>
        public String Model => DeviceInfo.Model;

        /// <inheritdoc/>
        public string Manufacturer => DeviceInfo.Manufacturer;

        /// <inheritdoc/>
        public string Name => DeviceInfo.Name;

        /// <inheritdoc/>
        public string VersionString => DeviceInfo.VersionString;

        /// <inheritdoc/>
        public Version Version => DeviceInfo.Version;

        /// <inheritdoc/>
        public DevicePlatform Platform => DeviceInfo.Platform;

        /// <inheritdoc/>
        public DeviceIdiom Idiom => DeviceInfo.Idiom;

        /// <inheritdoc/>
        public DeviceType DeviceType => DeviceInfo.DeviceType;

        /// <inheritdoc/>
        public string PackageName => AppInfo.PackageName;

        /// <inheritdoc/>
        public string BuildString => AppInfo.BuildString;

        /// <inheritdoc/>
        public AppTheme RequestedTheme => AppInfo.RequestedTheme;

        /// <inheritdoc/>
        public string DeviceVersionString => DeviceInfo.VersionString;

        /// <inheritdoc/>
        public string AppVersionString => AppInfo.VersionString;

        /// <inheritdoc/>
        public string AppPackageName => AppInfo.PackageName;

        /// <inheritdoc/>
        public string AppName => AppInfo.Name;

        /// <inheritdoc/>
        public string AppBuildString => AppInfo.BuildString;

        /// <inheritdoc/>
        public AppTheme AppRequestedTheme => AppInfo.RequestedTheme;

        /// <inheritdoc/>
        public Version AppVersion => AppInfo.Version;

        /// <inheritdoc/>
        public void ShowSettingsUI()
        { }

        /// <inheritdoc/>
        public string Language
        {
            get
            {
                // Read on each get, so the result tracks whatever UI culture the calling thread
                // has at that moment, not the culture in effect when the object was built.
                CultureInfo cultureInfo = System.Threading.Thread.CurrentThread.CurrentUICulture;
                if(cultureInfo.Parent != null)
                {
                    // For a specific culture such as de-DE the parent is the neutral de culture,
                    // so the returned name describes the language without the region.
                    return cultureInfo.Parent.DisplayName;
                }

                return cultureInfo.DisplayName;
            }
        }
    }
}
