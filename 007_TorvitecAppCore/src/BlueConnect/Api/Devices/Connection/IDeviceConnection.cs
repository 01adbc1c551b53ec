/*
 * An open link to one device that can be disconnected or disposed asynchronously and that exposes
 * a Closed event.
 */
using System;
using System.Threading.Tasks;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Connection
{
	public interface IDeviceConnection : IAsyncDisposable
	{
		event EventHandler<DeviceDisconnectedEventArgs> Closed;

		bool IsConnected { get; }
		IAsyncDevice ConnectedDevice { get; }

		Task DisconnectAsync();
	}
}
