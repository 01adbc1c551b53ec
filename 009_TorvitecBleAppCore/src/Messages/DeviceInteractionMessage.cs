using Torvitec.App.Core.Messages;

namespace Torvitec.BleApp.Core.Messages
{
	/// <summary>
	/// Message to notify whether the interaction (pairing, authentication, disconnecting) with a device is in progress or not.
	/// </summary>
	public class DeviceInteractionMessage : BaseMessage
	{
		/// <summary>
		/// True, if an interaction is in progress; otherwise false.
		/// </summary>
		public bool DeviceInteractionRunning { get; }


		/// <summary>
		/// One type covers both start and end, so receivers must read the flag.
		/// </summary>
		public DeviceInteractionMessage(object sender, bool deviceInteractionRunning) : base(sender)
		{
			this.DeviceInteractionRunning = deviceInteractionRunning;
		}
	}
}
