using System;
using System.Threading.Tasks;
using MvvmCross.IoC;
using SAL.BlueConnect.API.Devices;
using Torvitec.App.Core.BlueConnect.Api;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.BlueConnect.Api.Devices.Connection;
using Torvitec.App.Core.Exceptions;

namespace App.Core.Tests;

/// <summary>
/// A scanned mock code opens a connection the way the apps' scan pages do: through the device
/// explorer provider that the component setup registers.
/// </summary>
public class MockDeviceTests
{
    private static IDeviceExplorerProvider Provider => AppCoreTestHost.IoC.Resolve<IDeviceExplorerProvider>();

    [Fact]
    public async Task MockCodeGivesASimulatedDeviceThatExecutesAChannel()
    {
        var factory = DeviceConnectionFactory.ForDeviceFromCodeScan(Provider, "mock:silentdrive2:bestcase");

        var connection = await factory.OpenConnectionAsync();
        await connection.ConnectedDevice.ExecuteChannelAsync(DeviceAction.CHANNEL_1, null);

        Assert.True(connection.IsConnected);
        Assert.True(Provider.DeviceMocker.IsMock(connection.ConnectedDevice.UnderlyingDevice));
        Assert.Equal(DeviceKind.SilentDrive2, connection.ConnectedDevice.UnderlyingDevice.GetKindOfDevice());
        await connection.DisposeAsync();
    }

    [Fact]
    public async Task NeverConnectingMockFailsToOpenAConnection()
    {
        var factory = DeviceConnectionFactory.ForDeviceFromCodeScan(Provider, "mock:silentdrive2:neverconnecting");

        var failure = await Assert.ThrowsAsync<InvalidDeviceConnectionException>(() => factory.OpenConnectionAsync());

        Assert.IsType<ErrorException>(failure.InnerException);
    }

    /// <summary>
    /// An app stores the id of a device and finds it again by that id later.
    /// </summary>
    [Fact]
    public void MockIdFromACodeFindsTheSameKindOfDeviceAgain()
    {
        var explorer = Provider.DeviceExplorer;
        var id = explorer.CreateDeviceIdFromQrCode("mock:control560:wa500fu:bestcase");

        var device = explorer.DeviceById(id);

        Assert.Equal(id, device.DeviceId);
        Assert.Equal(DeviceKind.ST560, device.GetKindOfDevice());
        Assert.False(Provider.DeviceMocker.IsMock(Guid.NewGuid()));
        device.Dispose();
    }
}
