/*
 * Carries an appliance together with an IDevice from the BlueConnect API, and checks both with
 * Guard.NotNull before storing them.
 */
using Torvitec.App.Core.Interfaces;
using Torvitec.Core;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;

namespace Torvitec.BleApp.Core.Messages
{
	public class ApplianceEnteredProximityMessage : BaseApplianceMessage
	{
		/// <summary>
		/// Set once in the constructor and read-only afterwards.
		/// </summary>
		public IDevice Device { get; }

		public ApplianceEnteredProximityMessage(object sender, IAppliance appliance, IDevice device) : base(sender,  appliance)
		{
			Guard.NotNull(device, nameof(device));
			this.Device = device;
		}
	}
}
