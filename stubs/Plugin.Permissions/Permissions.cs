// Stand-in for Plugin.Permissions (CrossPermissions): answers as the host does, through the
// Essentials stand-in's permissions: not granted until the app asks, granted when it asks (a user
// allowing it); nothing is shown.
using Plugin.Permissions.Abstractions;
using Essentials = Microsoft.Maui.ApplicationModel;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Unknown, Camera, Location, LocationAlways, LocationWhenInUse }

    public enum PermissionStatus { Denied, Disabled, Granted, Restricted, Unknown }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
        bool OpenAppSettings();
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new PermissionsImplementation();
    }

    public class PermissionsImplementation : IPermissions
    {
        private static Essentials.Permissions.BasePermission Of(Permission permission) => permission switch
        {
            Permission.Camera => new Essentials.Permissions.Camera(),
            Permission.LocationAlways => new Essentials.Permissions.LocationAlways(),
            Permission.Location or Permission.LocationWhenInUse => new Essentials.Permissions.LocationWhenInUse(),
            _ => null,
        };

        private static async Task<PermissionStatus> Answer(Permission permission, Func<Essentials.Permissions.BasePermission, Task<Essentials.PermissionStatus>> ask)
            => Of(permission) is { } essentials
                ? await ask(essentials).ConfigureAwait(false) == Essentials.PermissionStatus.Granted ? PermissionStatus.Granted : PermissionStatus.Denied
                : PermissionStatus.Unknown;

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Answer(permission, p => p.CheckStatusAsync());

        /// <summary>
        /// Fixed false here; the real plugin asks Android whether a rationale should be shown.
        /// </summary>
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);

        public async Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var answers = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in permissions.Distinct())
                answers[permission] = await Answer(permission, p => p.RequestAsync()).ConfigureAwait(false);
            return answers;
        }

        // There is no settings screen on this host.
        public bool OpenAppSettings() => false;
    }
}
