/*
 * Sent after a reconnect and carries the connection. IsTeached is read from the connected device
 * on each access and is false when no device is connected.
 */
using Torvitec.Core;
using MvvmCross.Plugin.Messenger;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Connection.Messages
{
	public class ReconnectedToDeviceMessage : MvxMessage
	{
		public IDeviceConnection Connection { get; }

		public bool IsTeached => Connection.ConnectedDevice?.IsTeached() ?? false;

		public ReconnectedToDeviceMessage(object sender, IDeviceConnection connection) : base(sender)
		{
			Guard.NotNull(connection, nameof(connection));

			Connection = connection;
		}
	}
}
