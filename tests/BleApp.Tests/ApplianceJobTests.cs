/*
 * Runs the appliance jobs against the one app BleAppUnderTest starts per run: adding by a scanned
 * mock code, tapping a channel, renaming, reordering, deleting, a failed teaching, and the gate
 * icon mapping. Every test that touches the app shares its stored appliances, counters and list,
 * so each compares against values it reads first or waits for instead of assuming a fresh state.
 * The shared collection keeps these tests from running in parallel with the other classes in it,
 * all of which drive the same app and container. Waits go through Until, which polls on the main
 * thread for about ten seconds.
 */
using System.Collections.Concurrent;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using MvvmCross.DroidX.RecyclerView;
using Torvitec.App.Core.BlueConnect.Api;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Codes;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Navigation;
using Torvitec.BleApp.Core.Events;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Android;
using Torvitec.BleApp.Android.Views.ViewHolders;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.ViewModels;
using Torvitec.BleApp.Core.ViewModels.TabOverview;

namespace BleApp.Tests;

[Collection("DependencyService")]
public class ApplianceJobTests
{
    [Fact]
    public async Task A_scanned_mock_code_adds_the_appliance_to_the_list()
    {
        // Appliance hands back the same cached task on every call, so the silent drive is taught
        // only once per run however many tests await it.
        var appliance = await BleAppUnderTest.Appliance;

        await BleAppUnderTest.ListItemOf(appliance);
        // The scanner's connected device for the stored id must report the silent drive kind,
        // showing the code reached a device and not only storage.
        Assert.Equal(DeviceKind.SilentDrive2, BleAppUnderTest.Resolve<IDeviceScannerService>().ConnectedDeviceById(appliance.DeviceId).GetKindOfDevice());
        Assert.NotEmpty(appliance.Channels);
    }

    [Fact]
    public async Task A_channel_tapped_on_its_appliance_row_triggers_its_relay()
    {
        var item = await BleAppUnderTest.ListItemOf(await BleAppUnderTest.Appliance);
        // Read before the tap: the counter is persisted and grows with every earlier channel run
        // in this process, so only an increase of one is asserted.
        var executions = BleAppUnderTest.ChannelExecutions();

        // Each row of the list is an appliance row, showing a row for each of its channels; the
        // appliance's row shows its item once a reload of the appliances has reached the list.
        var rows = await BleAppUnderTest.Rows(BleAppUnderTest.ApplianceList, Android.Resource.Id.List, row => row.DataContext == item);
        // Asserting the type first turns a wrong holder into a test failure instead of an
        // InvalidCastException in the foreach below.
        Assert.All(rows, row => Assert.IsType<ApplianceViewHolder>(row));
        var channels = new List<RecyclerView.ViewHolder>();
        foreach (ApplianceViewHolder row in rows)
        {
            // Each appliance row holds its own recycler of channel rows; Rows waits until every
            // channel item has a bound holder before returning them.
            var channelRows = await BleAppUnderTest.Rows(row.ItemView.FindViewById<MvxRecyclerView>(Resource.Id.raw_appliance_channel_items));
            Assert.All(channelRows, channel => Assert.IsType<ChannelItemViewHolder>(channel));
            // Rows above waited until a row showing the item was bound, so this keeps that
            // appliance's channel rows; the other rows are only checked for their holder type.
            if (row.ViewModel == item)
                channels = channelRows;
        }

        // Clicking the channel's layout is what a user's tap does; the relay run and its counting
        // happen asynchronously, hence the wait below.
        channels[0].ItemView.FindViewById<ConstraintLayout>(Resource.Id.channel_view).PerformClick();

        await BleAppUnderTest.Until(() => BleAppUnderTest.ChannelExecutions() == executions + 1, "the execution is counted");
    }

    [Fact]
    public async Task The_appliance_renamed_in_its_settings_shows_its_new_name_in_the_list()
    {
        // A new silent drive: its software versions are still being read as its tabs open.
        var appliance = await BleAppUnderTest.AddAppliance(MockCodes.BestCaseSilentdrive2);
        var settings = await BleAppUnderTest.OpenTab<ApplianceSettingsSilentDrive2ViewModel>(appliance);
        var appliances = BleAppUnderTest.Resolve<IAppliancesService>();
        // A concurrent queue lets the handler enqueue names from whichever thread raises the event
        // while the test reads them afterwards.
        var stored = new ConcurrentQueue<string>();
        EventHandler<ApplianceUpdatedEventArgs> onStored = (_, e) => { if (e.Appliance.DeviceId == appliance.DeviceId) stored.Enqueue(e.Appliance.Name.ToString()); };

        await settings.SetDeviceNameCommand.ExecuteAsync("Einfahrt West");
        // Subscribed only after the rename and kept until the parameters are read, so every store
        // made while versions and settings load must keep the new name; no store at all also
        // passes.
        appliances.KnownDeviceUpdated += onStored;
        await BleAppUnderTest.Until(() => settings.DeviceParameterItems.Count > 0, "the versions and settings are read");
        appliances.KnownDeviceUpdated -= onStored;

        Assert.All(stored, name => Assert.Equal("Einfahrt West", name));
        // The list item is refreshed separately from storage, so the new name is awaited there
        // rather than asserted at once.
        await BleAppUnderTest.Until(() => BleAppUnderTest.ApplianceList.Appliances.Any(i => i.Appliance.DeviceId == appliance.DeviceId && i.DeviceName == "Einfahrt West"), "the list shows the new name");
    }

    [Fact]
    public void A_gate_mostly_open_shows_its_three_quarter_icon_and_one_barely_open_its_one_quarter_icon()
    {
        var mapping = new GateIconMapping();

        // At 80 percent open a wing gate gets the three-quarter icon and at 20 percent the
        // one-quarter icon; the third argument is false in both.
        Assert.Equal("ic_gate_state_3of4_wing", mapping.IconForGateRepresentation(GateRepresentation.FromGateState(GateType.Wing, new GateState(OpeningState.Intermediate, 80, false))));
        Assert.Equal("ic_gate_state_1of4_wing", mapping.IconForGateRepresentation(GateRepresentation.FromGateState(GateType.Wing, new GateState(OpeningState.Intermediate, 20, false))));
    }

    [Fact]
    public async Task An_appliance_moved_to_the_top_of_the_list_keeps_its_place()
    {
        // The silent drive is awaited first so the list holds at least two appliances before the
        // roll matic is moved.
        await BleAppUnderTest.Appliance;
        var moved = await BleAppUnderTest.ApplianceOf(MockCodes.BestCaseRollMatic2);
        var list = BleAppUnderTest.ApplianceList;
        var item = await BleAppUnderTest.ListItemOf(moved);

        // The command takes a pair of positions, from and to: the moved item's position, then that
        // of the current first item.
        await list.ReorderAppliancesCommand.ExecuteAsync((item.Appliance.Position, list.Appliances[0].Appliance.Position));

        Assert.Equal(moved.DeviceId, list.Appliances[0].Appliance.DeviceId);
        var appliances = BleAppUnderTest.Resolve<IAppliancesService>();
        // Refetching from storage shows the new order was persisted and not just applied to the
        // list: the lowest position must belong to the moved appliance.
        await appliances.FetchKnownDevicesAsync();
        Assert.Equal(moved.DeviceId, appliances.KnownDevices.MinBy(a => a.Position)!.DeviceId);
    }

    [Fact]
    public async Task Channels_moved_in_the_list_keep_their_order_after_a_reload()
    {
        var appliance = await BleAppUnderTest.Appliance;
        var item = await BleAppUnderTest.ListItemOf(appliance);
        var last = item.DeviceChannels.Last();

        // The last channel is moved to the first channel's priority; Same below checks the
        // existing item object was moved rather than rebuilt.
        await item.ReorderChannelsCommand.ExecuteAsync((last.Priority, item.DeviceChannels.First().Priority));

        Assert.Same(last, item.DeviceChannels.First());
        var appliances = BleAppUnderTest.Resolve<IAppliancesService>();
        await appliances.FetchKnownDevicesAsync();
        var stored = appliances.KnownDevices.Single(a => a.DeviceId == appliance.DeviceId);
        // After the refetch, the stored channel with the lowest priority must carry the moved
        // channel's action.
        Assert.Equal(last.Channel.Action, stored.Channels.MinBy(c => c.Priority)!.Action);
    }

    [Fact]
    public async Task A_deleted_appliance_leaves_the_list()
    {
        await BleAppUnderTest.Appliance;
        var appliance = await BleAppUnderTest.ApplianceOf(MockCodes.BestCaseSupraMatic4);
        var detail = await BleAppUnderTest.OpenTab<ApplianceDetailViewModel>(appliance);

        // The detail tab's command deletes the roll-out of the supra matic; the list drops it only
        // after its reload, so it is awaited while storage is asserted directly.
        await detail.DeleteDeviceCommand.ExecuteAsync();

        await BleAppUnderTest.Until(() => BleAppUnderTest.ApplianceList.Appliances.All(i => i.Appliance.DeviceId != appliance.DeviceId), "the appliance is gone from the list");
        Assert.DoesNotContain(BleAppUnderTest.Resolve<IAppliancesService>().KnownDevices, a => a.DeviceId == appliance.DeviceId);
    }

    [Fact]
    public async Task A_code_that_names_no_device_fails_teaching_and_adds_nothing()
    {
        // Counted before teaching so the assertion holds however many appliances earlier tests
        // added.
        var known = BleAppUnderTest.Resolve<IAppliancesService>().KnownDevices.Count;
        await BleAppUnderTest.Resolve<IMvxExtendedNavigationService>().Navigate<TeachingViewModel, QRCodeParameter>(new QRCodeParameter("not a device code"));
        // NextShown drains views shown earlier until the teaching page this navigation opened
        // comes up.
        var teaching = await BleAppUnderTest.NextShown<TeachingViewModel>();

        await BleAppUnderTest.Until(() => teaching.IsTeachFailure, "teaching fails");
        Assert.NotNull(teaching.FailureMessage);
        // Cancelling leaves the failed teaching; the count after it must be unchanged, so a failed
        // code stores nothing.
        await teaching.CancelCommand.ExecuteAsync();
        Assert.Equal(known, BleAppUnderTest.Resolve<IAppliancesService>().KnownDevices.Count);
    }
}
