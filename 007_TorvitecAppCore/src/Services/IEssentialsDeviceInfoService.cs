using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using System;

namespace Torvitec.App.Core.Services
{
    public interface IEssentialsDeviceInfoService : IDeviceInfo
    {
        /// <summary>
        /// Getting the current language
        /// </summary>
        string Language { get; }

        /// <summary>
        /// Device version string
        /// </summary>
        string DeviceVersionString { get; }

        /// <summary>
        /// App version string
        /// </summary>
        string AppVersionString { get; }

        /// <summary>
        /// App package name.
        /// </summary>
        /// <remarks>
        /// Either Domain Name System Reversed Domain Name (Android) or bundle identifier (iOS)
        /// </remarks>
        string AppPackageName { get; }

        /// <summary>
        /// App name
        /// </summary>
        string AppName { get; }

        /// <summary>
        /// App build string
        /// </summary>
        string AppBuildString { get; }

        /// <summary>
        /// App Requested Theme
        /// </summary>
        AppTheme AppRequestedTheme { get; }

        /// <summary>
        /// App version
        /// </summary>
        Version AppVersion { get; }

        /// <summary>
        /// ID of Device
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Is it a Device?
        /// </summary>
        bool IsDevice { get; }

        /// <summary>
        /// Is the location enabled?
        /// </summary>
        /// <remarks>
        /// Caution. To run this check, Xamarin.Essential's Geolocation test interface is necessary.
        /// </remarks>
        bool IsLocationEnabled { get; }

        /// <summary>
        /// Timestamp of the installation of the application
        /// </summary>
        DateTime AppInstallationTimestamp { get; }
    }
}
