/*
 * Opens a new device connection on demand; ReconnectableDeviceConnection calls it for each
 * reconnect.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Connection
{
	public interface IDeviceConnectionFactory
	{
		Task<IDeviceConnection> OpenConnectionAsync(CancellationToken cancellationToken = default);
	}
}
