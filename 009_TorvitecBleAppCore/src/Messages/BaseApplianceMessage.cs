using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Messages;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Messages
{
	/// <summary>
	/// Base class for appliance-based messages.
	/// </summary>
	public abstract class BaseApplianceMessage : BaseMessage
	{
		/// <summary>
		/// The corresponding appliance.
		/// </summary>
		public IAppliance Appliance { get; }


		/// <summary>
		/// A null appliance is rejected here, so subclasses can read Appliance without a null
		/// check.
		/// </summary>
		public BaseApplianceMessage(object sender, IAppliance appliance) : base(sender)
		{
			Guard.NotNull(appliance, nameof(appliance));
			this.Appliance = appliance;
		}
	}
}
