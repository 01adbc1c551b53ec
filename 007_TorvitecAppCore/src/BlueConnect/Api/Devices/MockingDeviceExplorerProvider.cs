/*
 * Exposes a device explorer that wraps the injected inner explorer together with a device mocker.
 * The mocker is created once in the constructor. The wrapping explorer is built on first access
 * and shares that mocker, so both overridden properties work on the same mocking setup.
 */
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking;
using Torvitec.Core;
using MvvmCross.IoC;
using SAL.BlueConnect.API.Devices;
using IDeviceExplorer = SAL.BlueConnect.API.Devices.IDeviceExplorer;

namespace Torvitec.App.Core.BlueConnect.Api.Devices;

public sealed class MockingDeviceExplorerProvider : BaseDeviceExplorerProvider
{
	private readonly IDeviceExplorer _innerDeviceExplorer;
	private readonly IDeviceMocker   _deviceMocker;

	private MockingDeviceExplorer _deviceExplorer;

	/// <summary>
	/// Built on the first read and cached in _deviceExplorer, so later reads return that same
	/// instance.
	/// </summary>
	public MockingDeviceExplorer MockingDeviceExplorer => _deviceExplorer ?? (_deviceExplorer = CreateDeviceExplorer());

	public override IDeviceExplorer  DeviceExplorer => MockingDeviceExplorer;
	public override IDeviceMocker DeviceMocker   => _deviceMocker;

	public MockingDeviceExplorerProvider(IDeviceExplorer innerDeviceExplorer, IMvxIoCProvider iocProvider) : base(iocProvider)
	{
		Guard.NotNull(innerDeviceExplorer, nameof(innerDeviceExplorer));

		_innerDeviceExplorer = innerDeviceExplorer;
		_deviceMocker        = new DeviceMocker();
	}

	private MockingDeviceExplorer CreateDeviceExplorer() => new MockingDeviceExplorer(_innerDeviceExplorer, _deviceMocker);
}
