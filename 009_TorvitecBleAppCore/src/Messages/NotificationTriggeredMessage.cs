/*
 * Carries no payload beyond its sender, so it only signals the event.
 */
using Torvitec.App.Core.Messages;

namespace Torvitec.BleApp.Core.Messages
{
	public class NotificationTriggeredMessage : BaseMessage
	{
		public NotificationTriggeredMessage(object sender) : base(sender)
		{
		}
	}
}
