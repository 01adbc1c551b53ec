/*
 * Tracks one device connection and raises Closed from either the device's disconnect event or
 * DisconnectAsync; the closed flag makes later calls on either path return without raising it
 * again.
 */
using System;
using System.Threading.Tasks;
using Torvitec.Core;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Connection
{
    /// <summary>
    /// The connection to one connected device. Closed is raised once, when the device drops or is
    /// disconnected through this connection.
    /// </summary>
    public class DeviceConnection : IDeviceConnection
    {
        private bool _closed;
        private bool _userDisconnect;

        public DeviceConnection(IAsyncDevice device)
        {
            Guard.NotNull(device, nameof(device));

            ConnectedDevice = device;
            device.UnderlyingDevice.OnDeviceDisconnected += OnDeviceDisconnected;
        }

        public event EventHandler<DeviceDisconnectedEventArgs> Closed;

        public bool IsConnected => !_closed;

        public IAsyncDevice ConnectedDevice { get; }

        public async Task DisconnectAsync()
        {
            if (_closed)
            {
                return;
            }

            // Set before the await, so a disconnect event raised meanwhile still reports a
            // disconnect through this connection.
            _userDisconnect = true;
            await ConnectedDevice.DisconnectAsync().ConfigureAwait(false);
            Close();
        }

        public async ValueTask DisposeAsync()
        {
            await DisconnectAsync().ConfigureAwait(false);
        }

        private void OnDeviceDisconnected(object sender, EventArgs e)
        {
            Close();
        }

        private void Close()
        {
            if (_closed)
            {
                return;
            }

            _closed = true;
            // Unsubscribing keeps later device events from reaching this connection.
            ConnectedDevice.UnderlyingDevice.OnDeviceDisconnected -= OnDeviceDisconnected;
            // The flag is set first, so handlers already see IsConnected as false.
            Closed?.Invoke(this, new DeviceDisconnectedEventArgs(this, _userDisconnect));
        }
    }
}
