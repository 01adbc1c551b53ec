using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Core.Services;

namespace BleApp.Tests;

[Collection("DependencyService")]
public class ApplianceJobTests
{
    [Fact]
    public async Task A_scanned_mock_code_adds_the_appliance_to_the_list()
    {
        var appliance = await BleAppUnderTest.Appliance;

        await BleAppUnderTest.ListItemOf(appliance);
        Assert.Equal(DeviceKind.SilentDrive2, BleAppUnderTest.Resolve<IDeviceScannerService>().ConnectedDeviceById(appliance.DeviceId).GetKindOfDevice());
        Assert.NotEmpty(appliance.Channels);
    }

    [Fact]
    public async Task A_channel_of_the_appliance_triggers_its_relay()
    {
        var item = await BleAppUnderTest.ListItemOf(await BleAppUnderTest.Appliance);
        var executions = BleAppUnderTest.ChannelExecutions();

        await item.DeviceChannels.First().TriggerRelayCommand.ExecuteAsync(ChannelExecutionSource.App);

        await BleAppUnderTest.Until(() => BleAppUnderTest.ChannelExecutions() == executions + 1, "the execution is counted");
    }
}
