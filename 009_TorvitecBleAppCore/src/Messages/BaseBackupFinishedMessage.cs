using System;
using Torvitec.App.Core.Messages;
using Torvitec.BleApp.Core.Backup;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Messages
{
	/// <summary>
	/// Exactly one of Result or Exception is set, chosen by the constructor. Success tests only
	/// Result, so the exception form always reports false.
	/// </summary>
	public abstract class BaseBackupFinishedMessage : BaseMessage
	{
		#region Public Properties

		/// <summary>
		/// True, when the operation was successful; otherwise false.
		/// </summary>
		public bool Success => Result != null;

		/// <summary>
		/// The backup/restore operation result.
		/// </summary>
		public OperationResult Result { get; }

		/// <summary>
		/// The exception occurred during the backup/restore operation.
		/// </summary>
		public Exception Exception { get; }

		#endregion


		#region Constructors

		protected BaseBackupFinishedMessage(object sender, OperationResult result) : base(sender)
		{
			Guard.NotNull(result, nameof(result));
			this.Result = result;
		}

		protected BaseBackupFinishedMessage(object sender, Exception exception) : base(sender)
		{
			Guard.NotNull(exception, nameof(exception));
			this.Exception = exception;
		}

		#endregion
	}
}
