/*
 * Bundles the explorer, mocker, discovery and communication lock; DeviceConnectionFactory reads
 * the explorer and discovery from it.
 */
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking;
using SAL.BlueConnect.API.Devices;

namespace Torvitec.App.Core.BlueConnect.Api.Devices
{
	public interface IDeviceExplorerProvider
	{
		IDeviceExplorer DeviceExplorer { get; }
		IDeviceMocker DeviceMocker { get; }
		IDeviceDiscovery Discovery { get; }
		ICommunicationLock CommunicationLock { get; }
	}
}
