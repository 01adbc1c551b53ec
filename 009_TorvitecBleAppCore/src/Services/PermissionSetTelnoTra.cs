/*
 * Defines named permission sets for the app, each a PermissionSetItem built from a list of
 * RequiresPermission entries and exposed as a static field. A PermissionSetTelnoTra wraps a single
 * item, and the implicit operators let a wrapper and an item be used in place of each other. The
 * Bluetooth-scan entries appear in three of the sets, where they are paired with camera or
 * background-location requirements; the contacts set holds only the MAUI ContactsRead permission.
 */
using Torvitec.App.Core.Services.Permissions;
using System.Collections.Generic;

namespace Torvitec.BleApp.Core.Services
{
    public class PermissionSetTelnoTra : PermissionSet
    {
        /// <summary>
        /// The wrapped item that both implicit conversions read and write.
        /// </summary>
        public PermissionSetItem Value { get; set; }
        public PermissionSetTelnoTra(PermissionSetItem value)
        {
            Value = value;
        }
        /// <summary>
        /// Unwraps by returning Value; converting a null wrapper throws NullReferenceException.
        /// </summary>
        public static implicit operator PermissionSetItem(PermissionSetTelnoTra value)
        {
            return value.Value;
        }

        /// <summary>
        /// Every conversion from an item allocates a new wrapper, so two conversions of the same
        /// item give different wrapper objects.
        /// </summary>
        public static implicit operator PermissionSetTelnoTra(PermissionSetItem value)
        {
            return new PermissionSetTelnoTra(value);
        }

		/// <summary>
		/// Static initializers run in textual order, so each list must stay above the
		/// PermissionSetItem that uses it; otherwise that item would be built with a null list.
		/// </summary>
		private static List<RequiresPermission> teachDevicePermissionList =
			new List<RequiresPermission>
			{
				new RequiresPermission(typeof(IBluetoothPermission),
										"permission_rationale_location_bluetoothscan_location",
										"Android",
										5,
										11
					),
				new RequiresPermission(typeof(IBluetoothPermission),
										"permission_rationale_location_bluetoothscan",
										"Android",
										12
					),
				new RequiresPermission(typeof(ICameraPermission),
										"permission_rationale_camera_qrscan")
			};
		/// <summary>
		/// Teaching a device requires both Bluetooth-scan entries plus the camera permission with
		/// the QR-scan rationale.
		/// </summary>
		public static PermissionSetItem TeachNewDevice = new PermissionSetItem("permission_set_teachnewdevice", teachDevicePermissionList);

		private static List<RequiresPermission> bluetoothScanList =
			new List<RequiresPermission>
			{
				new RequiresPermission(typeof(IBluetoothPermission),
										"permission_rationale_location_bluetoothscan_location",
										"Android",
										5,
										11
					),
				new RequiresPermission(typeof(IBluetoothPermission),
										"permission_rationale_location_bluetoothscan",
										"Android",
										12
					)
			};
		/// <summary>
		/// The two Bluetooth entries differ in their rationale key and in the numeric arguments
		/// given after "Android" (5 and 11, then 12).
		/// </summary>
		public static PermissionSetItem BluetoothScan = new PermissionSetItem("permission_set_bluetoothscan", bluetoothScanList);

		private static List<RequiresPermission> widgetList =
			new List<RequiresPermission>
			{
				new RequiresPermission(typeof(IBluetoothPermission),
										"permission_rationale_location_bluetoothscan_location",
										"Android",
										5,
										11
					),
				new RequiresPermission(typeof(IBluetoothPermission),
										"permission_rationale_location_bluetoothscan",
										"Android",
										12
					),
				new RequiresPermission(typeof(IBackgroundLocationPermission),
										"permission_rationale_background_location_request",
										"Android",
										5,
										11
					)
			};
		/// <summary>
		/// Adds a background-location entry, with the same "Android", 5, 11 arguments, to the two
		/// Bluetooth entries.
		/// </summary>
		public static PermissionSetItem WidgetService = new PermissionSetItem("permission_set_bluetoothscan", widgetList);

		private static List<RequiresPermission> addressBookList =
		   new List<RequiresPermission>
		   {
				new RequiresPermission(typeof(Microsoft.Maui.ApplicationModel.Permissions.ContactsRead),
										"permission_rationale_addressbook")
		   };
		public static PermissionSetItem ReadContacts = new PermissionSetItem("permission_set_addressbook", addressBookList);

	}
}
