// Stand-in for Xamarin.Essentials: the served package's net10.0 build throws
// NotImplementedInReferenceAssemblyException for the platform calls the apps make (DeviceInfo,
// FileSystem). A plain host: it reports the Android platform of the host stand-in on a physical
// device and keeps its cache directory under this machine's temp folder; the e-mail and
// share-file types are written once for both Essentials stand-ins (SharedTypes.cs there).
namespace Xamarin.Essentials
{
    /// <summary>A platform, equal to another of the same name.</summary>
    public readonly record struct DevicePlatform(string Name)
    {
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform UWP { get; } = new DevicePlatform("UWP");
        public override string ToString() => Name ?? string.Empty;
    }

    public enum DeviceType { Unknown, Physical, Virtual }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static DeviceType DeviceType => DeviceType.Physical;
    }

    public class FeatureNotSupportedException : Exception
    {
    }

    public static class FileSystem
    {
        public static string CacheDirectory =>
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), AppDomain.CurrentDomain.FriendlyName, "cache")).FullName;
    }
}
