using Torvitec.App.Core.Messages;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Messages
{
	/// <summary>
	/// Message that contains information that the data model has changed substantially (e.g. updated, added, or removed).
	/// </summary>
	public class SignificantDataChangeMessage : BaseMessage
	{
		/// <summary>
		/// The object that triggered this message update.
		/// </summary>
		public object TriggeringInstance { get; }

		/// <summary>
		/// TriggeringInstance is untyped and must not be null; receivers test its runtime type to
		/// learn what changed.
		/// </summary>
		public SignificantDataChangeMessage(object sender, object triggeringInstance) : base(sender)
		{
			Guard.NotNull(triggeringInstance, nameof(triggeringInstance));
			this.TriggeringInstance = triggeringInstance;
		}
	}
}
