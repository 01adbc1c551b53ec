/*
 * Abstracts checking and requesting background location permission, each returning a
 * Xamarin.Essentials PermissionStatus asynchronously.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Torvitec.BleApp.Core.Services.Permissions
{
    public interface IBackgroundLocationPermission
    {
        Task<PermissionStatus> CheckStatusAsync();

        Task<PermissionStatus> RequestAsync();
    }
}
