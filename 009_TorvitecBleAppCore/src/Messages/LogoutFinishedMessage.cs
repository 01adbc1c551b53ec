/*
 * Carries no payload beyond its sender, so it only signals completion.
 */
using Torvitec.App.Core.Messages;

namespace Torvitec.BleApp.Core.Messages
{
	public class LogoutFinishedMessage : BaseMessage
	{
		public LogoutFinishedMessage(object sender) : base(sender)
		{
		}
	}
}
