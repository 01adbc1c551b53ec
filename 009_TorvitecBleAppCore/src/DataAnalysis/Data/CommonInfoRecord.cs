/*
 * Exposes the current device and app details as one serializable object by forwarding every
 * property to the MAUI DeviceInfo and AppInfo statics, so values are read when accessed, not
 * captured at construction. It implements both IDeviceInfo and IAppInfo, letting it stand in
 * wherever either interface is expected.
 */
using System;
using System.Text.Json.Serialization;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;

namespace Torvitec.BleApp.Core.DataAnalysis.Data;

public class CommonInfoRecord : IDeviceInfo, IAppInfo
{
    [JsonInclude] public string Model => DeviceInfo.Model;
    [JsonInclude] public string Manufacturer => DeviceInfo.Manufacturer;
    [JsonInclude] public string Name => DeviceInfo.Name;
    [JsonInclude] public string VersionString => DeviceInfo.VersionString;
    /// <summary>
    /// Written under the key DeviceOSVersion so the device OS version is not confused with
    /// AppVersion.
    /// </summary>
    [JsonPropertyName("DeviceOSVersion")] public Version Version => DeviceInfo.Version;
    [JsonInclude] public DevicePlatform Platform => DeviceInfo.Platform;
    [JsonIgnore] public DeviceIdiom Idiom => DeviceInfo.Idiom;
    [JsonInclude] public DeviceType DeviceType => DeviceInfo.DeviceType;


    [JsonInclude] public string PackageName => AppInfo.PackageName;
    [JsonInclude] public string BuildString => AppInfo.BuildString;
    [JsonIgnore] public AppTheme RequestedTheme => AppInfo.RequestedTheme;
    [JsonInclude] public string AppName => AppInfo.Name;
    [JsonInclude] public Version AppVersion => AppInfo.Version;
    [JsonIgnore] public AppPackagingModel PackagingModel => AppInfo.PackagingModel;
    [JsonIgnore] public LayoutDirection RequestedLayoutDirection => AppInfo.RequestedLayoutDirection;



    public void ShowSettingsUI()
    {
        AppInfo.ShowSettingsUI();
    }
}
