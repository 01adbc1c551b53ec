/*
 * Abstracts checking and requesting Bluetooth permission, each returning a Xamarin.Essentials
 * PermissionStatus asynchronously.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Torvitec.BleApp.Core.Services.Permissions
{
    public interface IBluetoothPermission
    {
        Task<PermissionStatus> CheckStatusAsync();

        Task<PermissionStatus> RequestAsync();
    }
}
