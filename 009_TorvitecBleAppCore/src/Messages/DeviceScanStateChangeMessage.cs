using Torvitec.App.Core.Messages;

namespace Torvitec.BleApp.Core.Messages
{
	/// <summary>
	/// Message to notify about scan state (i.e. is scanning/stopped) changes.
	/// </summary>
	public class DeviceScanStateChangeMessage : BaseMessage
	{
		#region Public Properties

		/// <summary>
		/// True, if device scans are running; otherwise false.
		/// </summary>
		public bool IsScanning { get; }

		#endregion


		/// <summary>
		/// Covers both scan start and stop; receivers must check IsScanning to tell them apart.
		/// </summary>
		public DeviceScanStateChangeMessage(object sender, bool isScanning) : base(sender)
		{
			this.IsScanning = isScanning;
		}
	}
}
