using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking;
using Torvitec.Core;
using MvvmCross.IoC;
using SAL.BlueConnect.API.Devices;

namespace Torvitec.App.Core.BlueConnect.Api.Devices;

/// <summary>
/// Builds the discovery and the communication lock around the explorer a subclass gives; both are
/// created on first use and shared afterwards.
/// </summary>
public abstract class BaseDeviceExplorerProvider : IDeviceExplorerProvider
{
	private readonly IMvxIoCProvider _iocProvider;
	private ContinuousScan _scanner;
	private IDeviceDiscovery _discovery;

	protected BaseDeviceExplorerProvider(IMvxIoCProvider iocProvider)
	{
		Guard.NotNull(iocProvider, nameof(iocProvider));
		_iocProvider = iocProvider;
	}

	public abstract IDeviceExplorer DeviceExplorer { get; }
	public abstract IDeviceMocker DeviceMocker { get; }

	public IDeviceDiscovery Discovery => _discovery ??= _iocProvider.IoCConstruct<DefaultDeviceDiscovery>(
		new { deviceExplorerProvider = (IDeviceExplorerProvider)this, scanner = Scanner });

	/// <summary>
	/// The scanner is the lock, so a command pauses the scanning of the discovery.
	/// </summary>
	public ICommunicationLock CommunicationLock => Scanner;

	private ContinuousScan Scanner => _scanner ??= new ContinuousScan(this);
}
