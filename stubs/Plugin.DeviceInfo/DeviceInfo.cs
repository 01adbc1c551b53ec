// Stand-in for Plugin.DeviceInfo (CrossDeviceInfo): a plain host. It reports the Android platform,
// since the apps run on the Android host stand-in; the OS version is this machine's, the app version
// that of the program started.
using System.Reflection;
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo.Abstractions
{
    public enum Platform { Unknown, Android }

    public interface IDeviceInfo
    {
        Platform Platform { get; }
        Version VersionNumber { get; }
        string AppVersion { get; }
        string AppBuild { get; }
    }
}

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new DeviceInfoImplementation();
    }

    public class DeviceInfoImplementation : IDeviceInfo
    {
        private static Version AppVersionNumber => (Assembly.GetEntryAssembly() ?? typeof(DeviceInfoImplementation).Assembly).GetName().Version ?? new Version(0, 0);

        public Platform Platform => Platform.Android;
        public Version VersionNumber => Environment.OSVersion.Version;
        public string AppVersion => AppVersionNumber.ToString(3);
        public string AppBuild => Math.Max(AppVersionNumber.Revision, 0).ToString();
    }
}
