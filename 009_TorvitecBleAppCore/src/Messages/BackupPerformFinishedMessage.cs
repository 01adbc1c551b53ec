/*
 * Reports a finished backup, built either from an OperationResult or from an Exception.
 */
using System;
using Torvitec.BleApp.Core.Backup;

namespace Torvitec.BleApp.Core.Messages
{
	public class BackupPerformFinishedMessage : BaseBackupFinishedMessage
	{
		public BackupPerformFinishedMessage(object sender, OperationResult result) : base(sender, result)
		{
		}

		/// <summary>
		/// Leaves Result null, so Success reads false.
		/// </summary>
		public BackupPerformFinishedMessage(object sender, Exception exception) : base(sender, exception)
		{
		}
	}
}
