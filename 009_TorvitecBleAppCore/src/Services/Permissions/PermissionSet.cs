/*
 * Names groups of permissions that a feature needs together. Each member's RequiresPermission
 * attributes give a permission type and a rationale string key, optionally with a platform and a
 * numeric range. Its Introduction attribute gives an introduction string key. IPermissionsService
 * takes these members as its unit of checking and requesting.
 */
using Plugin.DeviceInfo.Abstractions;
using static Xamarin.Essentials.Permissions;

namespace Torvitec.BleApp.Core.Services.Permissions
{
    public enum PermissionSet
    {
        /// <summary>
        /// The two IBluetoothPermission entries differ only in rationale key. They cover the
        /// adjacent Android ranges 5–11 and 12–int.MaxValue.
        /// </summary>
        [RequiresPermission(typeof(IBluetoothPermission), "permission_rationale_location_bluetoothscan_location", Platform.Android, 5, 11)]
        [RequiresPermission(typeof(IBluetoothPermission), "permission_rationale_location_bluetoothscan", Platform.Android, 12, int.MaxValue)]
        [Introduction("permission_set_bluetoothscan")]
        BluetoothScan,
        [RequiresPermission(typeof(IBluetoothPermission), "permission_rationale_location_bluetoothscan_location", Platform.Android, 5, 11)]
        [RequiresPermission(typeof(IBluetoothPermission), "permission_rationale_location_bluetoothscan", Platform.Android, 12, int.MaxValue)]
        [RequiresPermission(typeof(Camera), "permission_rationale_camera_qrscan")]
        [Introduction("permission_set_teachnewdevice")]
        TeachNewDevice,
        [Introduction("permission_set_addressbook")]
        [RequiresPermission(typeof(ContactsRead), "permission_rationale_addressbook")]
        ReadContacts,
        [RequiresPermission(typeof(IBluetoothPermission), "permission_rationale_location_bluetoothscan_location", Platform.Android, 5, 11)]
        [RequiresPermission(typeof(IBluetoothPermission), "permission_rationale_location_bluetoothscan", Platform.Android, 12, int.MaxValue)]
        [RequiresPermission(typeof(IBackgroundLocationPermission), "permission_rationale_background_location_request", Platform.Android, 5, 11)]
        [Introduction("permission_set_bluetoothscan")]
        WidgetService
    }
}
