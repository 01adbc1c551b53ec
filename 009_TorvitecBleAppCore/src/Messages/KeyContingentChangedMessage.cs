/*
 * Carries no payload beyond its sender, so it only signals a change.
 */
using Torvitec.App.Core.Messages;

namespace Torvitec.BleApp.Core.Messages
{
	public class KeyContingentChangedMessage : BaseMessage
	{
		public KeyContingentChangedMessage(object sender) : base(sender)
		{
		}
	}
}
