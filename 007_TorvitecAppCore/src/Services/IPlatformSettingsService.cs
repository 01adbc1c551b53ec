using System.Threading.Tasks;

namespace Torvitec.App.Core.Services
{
    /// <summary>
    /// Platform services the user can be asked to enable; the app's own permission settings are
    /// opened for Permissions, also named AppSettings.
    /// </summary>
    public enum PlatformServiceName
    {
        Location,
        Bluetooth,
        Permissions,
        NotificationService,
        LocationService = Location,
        LocationServices = Location,
        BluetoothService = Bluetooth,
        AppSettings = Permissions
    }

    public interface IPlatformSettingsService
    {
        /// <summary>
        /// Returns whether the requested service was enabled.
        /// </summary>
        Task<bool> RequestEnableServiceAsync(PlatformServiceName service);
    }
}
