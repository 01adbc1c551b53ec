using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking;
using Torvitec.App.Core.Services;
using Torvitec.Core;
using MvvmCross.IoC;
using SAL.BlueConnect.API.Devices;

namespace Torvitec.App.Core.BlueConnect.Api.Devices;

/// <summary>
/// Gives the library's explorer, storing its data in the library database and wrapped in the
/// mocking explorer, so mock codes and ids give simulated devices.
/// </summary>
public sealed class DefaultDeviceExplorerProvider : BaseDeviceExplorerProvider
{
	private readonly MockingDeviceExplorer _deviceExplorer;

	public DefaultDeviceExplorerProvider(IPathProvider pathProvider, IEssentialsDeviceInfoService deviceInfo, IMvxIoCProvider iocProvider)
		: base(iocProvider)
	{
		Guard.NotNull(pathProvider, nameof(pathProvider));
		Guard.NotNull(deviceInfo, nameof(deviceInfo));

		var settings = new DeviceExplorerSettings();
		settings.SetStorageSettingsForSQLite(pathProvider.LibraryDatabaseStoragePath);
		var explorer = new DeviceExplorer(settings, SmartphoneUniqueId.ForString(deviceInfo.Id));

		_deviceExplorer = new MockingDeviceExplorer(explorer, new DeviceMocker());
	}

	public override IDeviceExplorer DeviceExplorer => _deviceExplorer;
	public override IDeviceMocker DeviceMocker => _deviceExplorer.Mocker;
}
