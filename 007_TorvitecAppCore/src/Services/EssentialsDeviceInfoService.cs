using System;
using System.Threading;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;

namespace Torvitec.App.Core.Services
{
    /// <summary>
    /// Wrapper around the MAUI Essentials device and app information.
    /// </summary>
    public class EssentialsDeviceInfoService : IEssentialsDeviceInfoService, IDeviceInfo
    {
        /// <summary>
        /// Gets the app's device ID.
        /// </summary>
        protected virtual string UniqueId { get; }

        /// <summary>
        /// Gets whether the app is installed onto a hardware device, rather than a simulator.
        /// </summary>
        protected virtual bool IsHardwareDevice { get; }

        /// <summary>
        /// Whether GPS usage has been enabled in the device or not.
        /// </summary>
        protected virtual bool IsGeolocatingEnabled { get; }

        /// <summary>
        /// The timestamp at which the app was installed onto the device.
        /// </summary>
        protected virtual DateTime InstallationTimestamp { get; }

        /// <summary>
        /// Gets the device's model.
        /// </summary>
        public virtual string Model => DeviceInfo.Model;

        /// <summary>
        /// Gets the device's manufacturer.
        /// </summary>
        public virtual string Manufacturer => DeviceInfo.Manufacturer;

        /// <summary>
        /// Gets the device's chosen name.
        /// </summary>
        public virtual string Name => DeviceInfo.Name;

        /// <summary>
        /// Gets the device's version.
        /// </summary>
        public virtual string VersionString => DeviceInfo.VersionString;

        public virtual Version Version => DeviceInfo.Version;
        
        /// <summary>
        /// Gets the device's platform.
        /// </summary>
        public virtual DevicePlatform Platform => DeviceInfo.Platform;
        
        /// <summary>
        /// Gets the device's OS idiom.
        /// </summary>
        public virtual DeviceIdiom Idiom => DeviceInfo.Idiom;

        public virtual DeviceType DeviceType => DeviceInfo.DeviceType;
        
        /// <summary>
        /// Gets the app's package name.
        /// </summary>
        public virtual string PackageName => AppInfo.PackageName;
        
        /// <summary>
        /// Gets the app's build string.
        /// </summary>
        public virtual string BuildString => AppInfo.BuildString;
        
        public virtual AppTheme RequestedTheme => AppInfo.RequestedTheme;
        /// <summary>
        /// These duplicate the members above: DeviceVersionString and VersionString both read
        /// DeviceInfo.VersionString. Overriding one does not change the other.
        /// </summary>
        public virtual string DeviceVersionString => DeviceInfo.VersionString;
        public virtual string AppVersionString => AppInfo.VersionString;
        public virtual string AppPackageName => AppInfo.PackageName;
        public virtual string AppName => AppInfo.Name;
        public virtual string AppBuildString => AppInfo.BuildString;
        public virtual AppTheme AppRequestedTheme => AppInfo.RequestedTheme;
        public virtual Version AppVersion => AppInfo.Version;

        /// <summary>
        /// Protected, so only subclasses can be created. Unless they override them, UniqueId is
        /// null, IsHardwareDevice is false and InstallationTimestamp is DateTime.MinValue. With
        /// IsDevice false, DataCodeScanSimulation runs the simulated scans.
        /// </summary>
        protected EssentialsDeviceInfoService()
        {
            
        }

        /// <summary>
        /// Does nothing in this class.
        /// </summary>
        public void ShowSettingsUI()
        {
        }

        /// <inheritdoc />
        public string Language
        {
            get
            {
                // Uses the calling thread's UI culture, so the result can differ between threads.
                var currentCulture = Thread.CurrentThread.CurrentUICulture;
                // Reports the parent culture. For de-CH that is the display name of de, and for a
                // neutral culture such as de it is the invariant culture's name.
                return currentCulture.Parent != null
                    ? currentCulture.Parent.DisplayName
                    : currentCulture.DisplayName;
            }
        }

        /// <inheritdoc />
        public string Id => UniqueId;

        /// <inheritdoc />
        public bool IsDevice => IsHardwareDevice;

        /// <inheritdoc />
        public bool IsLocationEnabled => IsGeolocatingEnabled;

        /// <inheritdoc />
        public DateTime AppInstallationTimestamp => InstallationTimestamp;
    }
}
