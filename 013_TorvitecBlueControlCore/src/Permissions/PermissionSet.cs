/*
 * Each set is described by attributes: an introduction key, plus one RequiresPermission per needed
 * permission with a rationale key.
 */
using Plugin.DeviceInfo.Abstractions;
using Plugin.Permissions.Abstractions;

namespace Torvitec.BlueControl.Core.Permissions
{
	public enum PermissionSet
	{
		[Introduction("permission_set_bluetoothscan")]
		[RequiresPermission(Permission.LocationAlways, "permission_rationale_location_bluetoothscan", Platform.Android)]
		BluetoothScan,

		/// <summary>
		/// The camera requirement passes no Platform argument, unlike the location one.
		/// </summary>
		[Introduction("permission_set_teachnewdevice")]
		[RequiresPermission(Permission.LocationAlways, "permission_rationale_location_bluetoothscan", Platform.Android)]
		[RequiresPermission(Permission.Camera, "permission_rationale_camera_datascan")]
		TeachNewDevice
	}
}
