using System.Threading.Tasks;

namespace Torvitec.App.Core.Services
{
    /// <summary>
    /// Platform services the user can be asked to enable.
    /// </summary>
    public enum PlatformServiceName
    {
        Location,
        Bluetooth,
        Permissions
    }

    public interface IPlatformSettingsService
    {
        /// <summary>
        /// Returns whether the requested service was enabled.
        /// </summary>
        Task<bool> RequestEnableServiceAsync(PlatformServiceName service);
    }
}
