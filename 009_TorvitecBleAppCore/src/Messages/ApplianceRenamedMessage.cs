/*
 * Carries an appliance and nothing else; the base class checks and stores it.
 */
using Torvitec.App.Core.Interfaces;

namespace Torvitec.BleApp.Core.Messages
{
	public class ApplianceRenamedMessage : BaseApplianceMessage
	{
		public ApplianceRenamedMessage(object sender, IAppliance appliance) : base(sender, appliance)
		{
		}
	}
}
