/*
 * Carries only an appliance, which the base class checks with Guard.NotNull and stores.
 */
using Torvitec.App.Core.Interfaces;

namespace Torvitec.BleApp.Core.Messages
{
	public class ApplianceLeftProximityMessage : BaseApplianceMessage
	{
		public ApplianceLeftProximityMessage(object sender, IAppliance appliance) : base(sender,  appliance)
		{
		}
	}
}
