/*
 * Carries only an appliance and holds no device, unlike the entered-proximity message.
 */
using Torvitec.App.Core.Interfaces;

namespace Torvitec.BleApp.Core.Messages
{
	public class ApplianceInProximityMessage : BaseApplianceMessage
	{
		public ApplianceInProximityMessage(object sender, IAppliance appliance) : base(sender,  appliance)
		{
		}
	}
}
