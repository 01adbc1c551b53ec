/*
 * Signals that a backup started and carries only its sender.
 */
using Torvitec.App.Core.Messages;

namespace Torvitec.BleApp.Core.Messages
{
	public class BackupPerformStartedMessage : BaseMessage
	{
		public BackupPerformStartedMessage(object sender) : base(sender)
		{
		}
	}
}
