/*
 * Signals that a restore started and carries only its sender.
 */
using Torvitec.App.Core.Messages;

namespace Torvitec.BleApp.Core.Messages
{
	public class BackupRestoreStartedMessage : BaseMessage
	{
		public BackupRestoreStartedMessage(object sender) : base(sender)
		{
		}
	}
}
