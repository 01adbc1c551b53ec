/*
 * Exercises the service settings page of a connected mock control. Each test starts the app on the
 * role page, connects as service engineer by scanning one mock code, loads the settings view model
 * and then works on its menus. Values are checked on the view model and also read back from the
 * mock device with ValueAtAsync, so a test can tell what was sent apart from what is only shown.
 * Pages that ask for confirmation read their answers from the console input, which a test replaces
 * before such a step.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Torvitec.App.Android.Platform;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Android;
using Torvitec.BlueControl.Android.Fragments;
using Torvitec.BlueControl.Core.Menus;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.ServiceAndMaintenance;

namespace BlueControl.Tests;

public class SettingsJobTests
{
    [Fact]
    public async Task A_changed_menu_value_is_sent_to_the_control_and_a_later_change_reverted()
    {
        var (_, settings) = await OpenSettingsAsync();
        var doorType = settings.Menus.Single(m => m.MenuIndex == MenuIndex.GateType);

        // The first change is sent, so the later change to 0 is the only pending one. Reverting it
        // leaves 1 on the device, 1 in the lifecycle values and no pending changes.
        await doorType.UpdateValue(1, ValueOrigin.UserInitiated);
        await settings.SendSettingsCommand.ExecuteAsync();
        await doorType.UpdateValue(0, ValueOrigin.UserInitiated);
        await settings.RevertChangesCommand.ExecuteAsync();

        Assert.Equal(1, await ValueAtAsync(settings.Context.Device, MenuIndex.GateType));
        Assert.Equal(1, settings.Context.Lifecycle.Values.Single(v => v.Index == MenuIndex.GateType).Value);
        Assert.False(settings.Context.Lifecycle.HasPendingChanges());
        Assert.Equal("Torart", doorType.Name);
    }

    [Fact]
    public async Task Marked_manual_control_and_a_learning_trip_parameter_run_on_the_control_when_sent()
    {
        var (host, settings) = await OpenSettingsAsync();
        // An empty reader replaces any answer lines queued earlier, so no question gets an answer
        // left over from another step.
        Console.SetIn(new StringReader(string.Empty));
        // Opening this menu's detail view must leave the settings modified, which
        // SendWhileTheControlLearnsAsync asserts before sending.
        await settings.Menus.Single(m => m.MenuIndex == (MenuIndex)12).OpenDetailViewCommand.ExecuteAsync();
        await SendWhileTheControlLearnsAsync(host, settings);

        await settings.Menus.Single(m => m.MenuIndex == (MenuIndex)21).OpenDetailViewCommand.ExecuteAsync();
        (await host.WaitFor<ListMenuViewModel>()).MenuParameters.Single(p => p.RequiresFollowingProcedure).ItemSelectedCommand.Execute(null);
        // Selecting the parameter that requires a following procedure brings the service page back
        // with that change pending.
        await host.WaitFor<ServiceAndMaintenanceViewModel>();
        await SendWhileTheControlLearnsAsync(host, settings);
    }

    [Fact]
    public async Task Restoring_the_factory_settings_gives_the_control_its_first_values_back()
    {
        var (host, settings) = await OpenSettingsAsync();
        await settings.Menus.Single(m => m.MenuIndex == MenuIndex.GateType).UpdateValue(1, ValueOrigin.UserInitiated);
        await settings.SendSettingsCommand.ExecuteAsync();
        // The value 1 is confirmed on the device first, so the reset has something to undo.
        Assert.Equal(1, await ValueAtAsync(settings.Context.Device, MenuIndex.GateType));

        Console.SetIn(new StringReader(string.Empty));
        await settings.NavigateToResetMenuCommand.ExecuteAsync();
        (await host.WaitFor<FunctionalListMenuViewModel>()).MenuParameters.Single(p => p.Value == 4).ItemSelectedCommand.Execute(null);
        await host.WaitFor<ServiceAndMaintenanceViewModel>();
        await settings.SendSettingsCommand.ExecuteAsync();

        Assert.Equal(0, await ValueAtAsync(settings.Context.Device, MenuIndex.GateType));
    }

    [Fact]
    public async Task Opening_a_control_sets_its_clock_to_the_phone_time()
    {
        var (_, settings) = await OpenSettingsAsync();

        // The clock is written some time after the control opens, so the year is read again every
        // 100 ms for up to ten seconds before the final assertion reads it once more.
        for (var until = DateTime.UtcNow.AddSeconds(10); await ValueAtAsync(settings.Context.Device, MenuIndex.Year) != DateTime.Now.Year && DateTime.UtcNow < until;)
            await Task.Delay(100);

        Assert.Equal(DateTime.Now.Year, await ValueAtAsync(settings.Context.Device, MenuIndex.Year));
    }

    [Fact]
    public async Task A_restore_point_restored_a_second_time_still_gives_its_values_back()
    {
        var (_, settings) = await OpenSettingsAsync();
        var doorType = settings.Menus.Single(m => m.MenuIndex == MenuIndex.GateType);
        var original = settings.Context.CurrentMenuValueAt(MenuIndex.GateType);
        // The restore point is taken before any change, so both rounds restore the same original
        // value.
        var point = settings.Context.RestoreManager.CreateRestorePoint();

        for (var times = 0; times < 2; times++)
        {
            // 1 - original flips between 0 and 1: an original of 0 gives 1, and an original of 1
            // gives 0.
            await doorType.UpdateValue((short)(1 - original), ValueOrigin.UserInitiated);
            await settings.Context.RestoreManager.RestoreAsync(point);
        }

        Assert.Equal(original, settings.Context.CurrentMenuValueAt(MenuIndex.GateType));
    }

    [Fact]
    public async Task The_toolbar_indicator_shows_while_the_settings_reload()
    {
        var (_, settings) = await OpenSettingsAsync();
        // A separate Instrumentation runs the view lookups on the main thread.
        var phone = new Instrumentation();
        FragmentActivity page = null;
        // The user taps the settings tab.
        phone.RunOnMainSync(() => (page = (FragmentActivity)NavigationLifecycle.GetTopActivity()).FindViewById<ViewPager>(Resource.Id.viewPager).CurrentItem = 2);
        ProgressBar indicator = null;
        await BlueControlUnderTest.Until(() =>
        {
            // The fragment and its view exist only after the tab is selected, so the lookup is
            // repeated inside the wait until it finds the progress bar by its numeric id.
            phone.RunOnMainSync(() => indicator = page.SupportFragmentManager.Fragments.OfType<MaintenanceSettingsFragment>().SingleOrDefault()?.View?
                .FindViewById<ProgressBar>(2131296793));
            return indicator != null;
        }, "the settings tab shows");
        await BlueControlUnderTest.Until(() => indicator.Visibility == ViewStates.Gone, "no indicator once loaded");

        // The reload is started without being awaited, which leaves time to see the indicator
        // while it runs.
        settings.LoadContentCommand.Execute(null);

        await BlueControlUnderTest.Until(() => indicator.Visibility == ViewStates.Visible, "the indicator shows while reloading");
        await BlueControlUnderTest.Until(() => settings.State.IsLoaded && indicator.Visibility == ViewStates.Gone, "and goes once reloaded");
    }

    /// <summary>
    /// Every test gets a fresh start on the role page and the same mock control, then shows and
    /// loads the settings page before using it.
    /// </summary>
    private static async Task<(BlueControlUnderTest, MaintenanceSettingsViewModel)> OpenSettingsAsync()
    {
        var host = BlueControlUnderTest.Start();
        await host.ScanAsServiceAsync("mock:control560:wa500fu:bestcase:teached");
        var settings = (await host.WaitFor<ServiceAndMaintenanceViewModel>()).SettingsViewModel;
        await BlueControlUnderTest.ShowAndLoad(settings);
        return (host, settings);
    }

    /// <summary>
    /// Sends the pending changes: the manual control page stands while the control learns and
    /// goes when it reports the trip done.
    /// </summary>
    private static async Task SendWhileTheControlLearnsAsync(BlueControlUnderTest host, MaintenanceSettingsViewModel settings)
    {
        Assert.True(settings.IsModified);
        // The send is kept as a task so the manual control page can be waited for while the send
        // still runs.
        var sending = settings.SendSettingsCommand.ExecuteAsync();
        await host.WaitFor<ManualControlViewModel>();
        await sending;
        await host.WaitFor<ServiceAndMaintenanceViewModel>();
        Assert.False(settings.IsModified);
    }

    /// <summary>
    /// Loads one property by its index byte and takes the first short of the values returned for
    /// that index.
    /// </summary>
    private static async Task<short> ValueAtAsync(IAsyncDevice device, MenuIndex index)
        => (await device.LoadPropertiesAsync(new byte[] { index }))[index].First();
}
