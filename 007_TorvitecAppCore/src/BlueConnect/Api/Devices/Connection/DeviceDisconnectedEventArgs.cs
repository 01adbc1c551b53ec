/*
 * Describes a closed device connection and whether a user caused it, and lets handlers reconnect.
 * ReconnectAsync works only for IConnectable connections: it reconnects, publishes a
 * ReconnectedToDeviceMessage and returns true. Otherwise it returns false. A failed connect throws
 * before any message is published.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Torvitec.App.Core.BlueConnect.Api.Devices.Connection.Messages;
using Torvitec.Core;
using MvvmCross;
using MvvmCross.Plugin.Messenger;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Connection
{
	public class DeviceDisconnectedEventArgs : EventArgs
	{
		public IDeviceConnection Connection { get; }
		public bool UserInteraction { get; }

		public async Task<bool> ReconnectAsync(CancellationToken cancellationToken = default)
		{
			// The messenger is resolved on every call, even when the connection cannot reconnect.
			var messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();

			if (Connection is IConnectable connectable)
			{
				await connectable.ConnectAsync(cancellationToken).ConfigureAwait(false);

				messenger.Publish(new ReconnectedToDeviceMessage(this, Connection));

				return true;
			}

			return false;
		}

		public DeviceDisconnectedEventArgs(IDeviceConnection connection, bool userInteraction)
		{
			Guard.NotNull(connection, nameof(connection));

			Connection = connection;
			UserInteraction = userInteraction;
		}
	}
}
