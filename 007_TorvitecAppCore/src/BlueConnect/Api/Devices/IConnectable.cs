/*
 * A connection that can be reopened, and whose disconnecting can be held off while a returned
 * handle is held.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Torvitec.App.Core.BlueConnect.Api.Devices
{
	public interface IConnectable
	{
		Task ConnectAsync(CancellationToken cancellationToken = default);

		IDisposable LockDisconnect();
	}
}
