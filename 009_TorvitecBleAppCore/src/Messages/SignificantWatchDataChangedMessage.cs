using Torvitec.App.Core.Messages;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Messages
{
	/// <summary>
	/// Message that contains information that the watch has substantially changed (e.g. updated, added, or removed).
	/// </summary>
	/// <seealso cref="Torvitec.App.Core.Messages.BaseMessage" />
	public class SignificantWatchDataChangedMessage : BaseMessage
	{
		/// <summary>
		/// The object that triggered this message update.
		/// </summary>
		public object TriggeringInstance { get; }

		/// <summary>
		/// A separate type from SignificantDataChangeMessage, so subscribers to one never receive
		/// the other. The triggering instance must not be null.
		/// </summary>
		public SignificantWatchDataChangedMessage(object sender, object triggeringInstance) : base(sender)
		{
			Guard.NotNull(triggeringInstance, nameof(triggeringInstance));
			this.TriggeringInstance = triggeringInstance;
		}
	}
}
