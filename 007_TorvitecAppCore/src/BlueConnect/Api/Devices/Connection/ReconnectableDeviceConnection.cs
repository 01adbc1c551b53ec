/*
 * Presents a device connection that can be dropped and reopened through a factory while keeping
 * one identity for listeners. Closed events from whichever underlying connection is current are
 * re-raised as this object's own.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.App.Core.Disposables;
using Torvitec.Core;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Connection
{
	public class ReconnectableDeviceConnection : SafeAsyncDisposable, IDeviceConnection, IConnectable
	{
		private readonly IDeviceConnectionFactory _factory;
		private IDeviceConnection _connection;
		private bool _disconnectLocked;

		internal IDeviceConnection Connection
		{
			get => _connection;
			// Moves the Closed handler from the old connection to the new one, so only the current
			// connection can raise this object's Closed.
			set
			{
				if (_connection != null)
				{
					_connection.Closed -= OnUnderlyingConnectionDisconnected;
				}

				_connection = value;

				if (_connection != null)
				{
					_connection.Closed += OnUnderlyingConnectionDisconnected;
				}
			}
		}

		public ReconnectableDeviceConnection(IDeviceConnectionFactory factory,
		                                     IDeviceConnection connection = null)
		{
			Guard.NotNull(factory, nameof(factory));

			_factory = factory;

			Connection = connection;
		}

		public event EventHandler<DeviceDisconnectedEventArgs> Closed;

		public bool IsConnected => Connection?.IsConnected ?? false;
		public IAsyncDevice ConnectedDevice => Connection?.ConnectedDevice;

		public async Task DisconnectAsync()
		{
			// While a LockDisconnect handle is held, disconnecting does nothing, and that includes
			// disconnecting through disposal.
			if (_disconnectLocked)
			{
				return;
			}

			if (Connection == null)
			{
				return;
			}

			await Connection.DisconnectAsync().ConfigureAwait(false);

			Connection = null;
		}

		public async Task ConnectAsync(CancellationToken cancellationToken = default)
		{
			var connection = await _factory.OpenConnectionAsync(cancellationToken).ConfigureAwait(false);

			Connection = connection;
		}
		
		public IDisposable LockDisconnect()
		{
			// The lock is a single flag, not a count: disposing any handle clears it, even while
			// other handles are still held.
			_disconnectLocked = true;

			return new DisposableAction(() => { _disconnectLocked = false; });
		}

		protected override Task DisposeAsync(bool disposing)
		{
			return DisconnectAsync();
		}

		private void OnUnderlyingConnectionDisconnected(object sender, DeviceDisconnectedEventArgs e)
		{
			// Passes this wrapper as the connection, so a handler that calls ReconnectAsync
			// reaches this object's ConnectAsync.
			Closed?.Invoke(this, new DeviceDisconnectedEventArgs(this, e.UserInteraction));
		}
	}
}
