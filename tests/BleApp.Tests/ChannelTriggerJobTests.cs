using Android.App;
using Android.Content;
using Torvitec.BleApp.Android.Activities;
using Torvitec.BleApp.Android.Services;
using Torvitec.BleApp.Core;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.ViewModels;

namespace BleApp.Tests;

/// <summary>
/// A channel triggered from outside the app: by a channel link (a shortcut) and by the close range
/// notification.
/// </summary>
[Collection("DependencyService")]
public class ChannelTriggerJobTests
{
    [Theory]
    [InlineData(false)]
    // With no page open the link's page starts alone, as on a cold start; the list page left
    // stays subscribed.
    [InlineData(true)]
    public async Task A_channel_link_runs_the_channel_once_the_appliance_connects(bool appLeft)
    {
        var appliance = await BleAppUnderTest.Appliance;
        var channel = appliance.Channels.First();
        var scanner = BleAppUnderTest.Resolve<IDeviceScannerService>();
        var device = scanner.ConnectedDeviceById(appliance.DeviceId);
        var executions = BleAppUnderTest.ChannelExecutions();
        var link = $"executechannel/{appliance.DeviceId}/{(uint)channel.Action}";

        if (appLeft)
            await BleAppUnderTest.LeaveAndReopen(() => OpenLink(link));
        else
            OpenLink(link);
        await BleAppUnderTest.NextShown<ApplianceListViewModel>();
        // The phone loses the appliance and connects to it again.
        scanner.NotifyDeviceLost(appliance.DeviceId);
        await Task.Delay(200);
        scanner.NotifyDeviceFound(device);

        await BleAppUnderTest.Until(() => BleAppUnderTest.ChannelExecutions() == executions + 1, "the execution is counted");
        await Task.Delay(2000);
        Assert.Equal(executions + 1, BleAppUnderTest.ChannelExecutions());
    }

    [Fact]
    public async Task A_channel_of_the_close_range_notification_runs()
    {
        var appliance = await BleAppUnderTest.Appliance;
        var executions = BleAppUnderTest.ChannelExecutions();

        // Tapping a channel of the notification sends its RELAIS broadcast, which Android hands
        // to the app's receiver.
        new NotificationBroadcastReceiver().OnReceive(Application.Context, new Intent(NotificationBroadcastReceiver.ActionRelais)
            .PutExtra(NotificationBroadcastReceiver.ExtraApplianceId, appliance.DeviceId.ToString())
            .PutExtra(NotificationBroadcastReceiver.ExtraChannelAction, (int)appliance.Channels.First().Action));

        await BleAppUnderTest.Until(() => BleAppUnderTest.ChannelExecutions() == executions + 1, "the execution is counted");
    }

    [Fact]
    public async Task A_channel_link_without_its_channel_is_refused()
    {
        var appliance = await BleAppUnderTest.Appliance;
        var executions = BleAppUnderTest.ChannelExecutions();
        await BleAppUnderTest.Printed(async dialogs =>
        {
            OpenLink($"executechannel/{appliance.DeviceId}");
            await BleAppUnderTest.Until(() => dialogs.ToString().Contains(Strings.ApplinkParsefailedMessage), "the link is refused");
        });

        Assert.Equal(executions, BleAppUnderTest.ChannelExecutions());
    }

    /// <summary>
    /// Android opens a link of the app's link base with the app link page.
    /// </summary>
    private static void OpenLink(string path)
    {
        var link = new Uri(BleAppUnderTest.Resolve<IApplicationConfiguration>().AppLinkBaseUri, path);
        var page = new OpenAppLinkActivity { Intent = new Intent(Intent.ActionView) { Data = Android.Net.Uri.Parse(link.AbsoluteUri) } };
        new Instrumentation().CallActivityOnCreate(page, null);
    }
}
