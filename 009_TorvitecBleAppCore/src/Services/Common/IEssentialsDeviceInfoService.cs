/*
 * Extends the Xamarin.Essentials IDeviceInfo abstraction with language and app details as strings,
 * plus the requested theme and parsed app version, behind one injectable service.
 */
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;

namespace Torvitec.BleApp.Core.Services.Common
{
    public interface IEssentialsDeviceInfoService : IDeviceInfo
    {
        string Language { get; }

        string DeviceVersionString { get; }

        string AppVersionString { get; }

        string AppPackageName { get; }

        string AppName { get; }

        string AppBuildString { get; }

        AppTheme AppRequestedTheme { get; }
        System.Version AppVersion { get; }
    }
}
