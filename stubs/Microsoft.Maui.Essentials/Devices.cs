// Stands in for Microsoft.Maui.Essentials' Microsoft.Maui.Devices: the served net10.0 build throws
// NotImplementedInReferenceAssemblyException for the calls the apps make. A generic Android phone:
// the host stand-in's Build values, its API level as the OS version, a physical device.
using Android.OS;

namespace Microsoft.Maui.Devices
{
    /// <summary>A platform, equal to another of the same name.</summary>
    public readonly record struct DevicePlatform(string Name)
    {
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public static DevicePlatform Create(string devicePlatform) => new DevicePlatform(devicePlatform);
        public override string ToString() => Name ?? string.Empty;
    }

    public readonly struct DeviceIdiom
    {
        private readonly string _name;

        private DeviceIdiom(string name) => _name = name;

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");

        public override string ToString() => _name ?? string.Empty;
    }

    public enum DeviceType { Unknown, Physical, Virtual }

    public interface IDeviceInfo
    {
        string Model { get; }
        string Manufacturer { get; }
        string Name { get; }
        string VersionString { get; }
        Version Version { get; }
        DevicePlatform Platform { get; }
        DeviceIdiom Idiom { get; }
        DeviceType DeviceType { get; }
    }

    public static class DeviceInfo
    {
        public static string Model => Build.Model;
        public static string Manufacturer => Build.Manufacturer;
        public static string Name => Build.Model;

        /// <summary>The Android release of the host's API level (34 is Android 14).</summary>
        public static string VersionString => (int)Build.VERSION.SdkInt switch
        {
            >= 33 and var sdk => (sdk - 20).ToString(),
            31 or 32 => "12",
            >= 29 and var sdk => (sdk - 19).ToString(),
            28 => "9",
            26 or 27 => "8",
            _ => "7",
        };

        public static Version Version => new Version(int.Parse(VersionString), 0);
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
        public static DeviceType DeviceType => DeviceType.Physical;
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>A generic phone's portrait display, 1080 x 2400 pixels, at the host's density.</summary>
        public static DisplayInfo MainDisplayInfo
            => new DisplayInfo(1080, 2400, Microsoft.Maui.ApplicationModel.Platform.AppContext?.Resources.DisplayMetrics.Density ?? 1);
    }
}
