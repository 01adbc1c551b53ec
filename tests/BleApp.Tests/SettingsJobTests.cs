/*
 * These tests change operator settings through their pages and read them back. For the silent
 * drive, they pick the afterglow-time value from a dialog and then find it again on a fresh tab.
 * For the HETS24BLE mock, they set a channel's holding time and relay function and then reopen the
 * channel page. They also set the device clock. Pick and OpenChannelSettings wrap the cell tap,
 * the dialog answer given through Answering, and the wait until the value is stored.
 */
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Codes;
using Torvitec.BleApp.Core.Extensions;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Settings.Devices.HETSBT;
using Torvitec.BleApp.Core.ViewModels;
using Torvitec.BleApp.Core.ViewModels.TabOverview;

namespace BleApp.Tests;

[Collection("DependencyService")]
public class SettingsJobTests
{
    /// <summary>
    /// A menu index, passed to GetMenuLabel and GetParameterValueLabel.
    /// </summary>
    private const byte AfterglowTime = 41;

    private static async Task<DeviceParameterItemViewModel> AfterglowTimeSetting()
    {
        var appliance = await BleAppUnderTest.Appliance;
        var settings = await BleAppUnderTest.OpenTab<ApplianceSettingsSilentDrive2ViewModel>(appliance);
        await BleAppUnderTest.Until(() => settings.DeviceParameterItems.Count > 0, "the settings are read from the operator");
        // The item is found by comparing its label with the appliance's label for that menu index;
        // Single fails if the label matches none or several.
        return settings.DeviceParameterItems.Single(i => i.ParameterLabel == appliance.GetMenuLabel(AfterglowTime));
    }

    [Fact]
    public async Task A_setting_picked_for_the_silent_drive_is_read_back_from_it()
    {
        var appliance = await BleAppUnderTest.Appliance;
        var setting = await AfterglowTimeSetting();

        var expected = appliance.GetParameterValueLabel(AfterglowTime, 3);
        // The third entry of the choices: 3 minutes.
        await BleAppUnderTest.Answering("3\n", async () =>
        {
            setting.TriggerChangeValueCommand.Execute(null);
            // Waiting for Busy to clear as well means the value has been read back from the
            // operator, not just set on the item.
            await BleAppUnderTest.Until(() => setting.ParameterValue == expected && !setting.Busy, "the written value is read back");
        });
        // A second call opens the tab again, so the value is read fresh rather than taken from the
        // item changed above.
        Assert.Equal(expected, (await AfterglowTimeSetting()).ParameterValue);
    }

    [Fact]
    public async Task Channel_settings_of_the_first_cell_are_the_first_channel_s_and_read_back_when_reopened()
    {
        var weltario = await BleAppUnderTest.ApplianceOf(MockCodes.BestCaseHETS24BLE);
        var settings = await BleAppUnderTest.OpenTab<ApplianceSettingsHetsbtViewModel>(weltario);
        var channel = await OpenChannelSettings(settings, 0);
        // Cell 0 must carry the first channel's name from the settings page.
        Assert.Equal(settings.ChannelOneName, channel.ChannelName);

        // The second entry of the holding times: 3 seconds.
        await Pick(channel, channel.ChannelRelayHoldingTime, "2");
        // This dialog is answered with the option's text rather than its number.
        await Pick(channel, channel.ChannelRelayFunction, "Switching");

        var reopened = await OpenChannelSettings(settings, 0);
        Assert.Equal(RelayFunction.Switching, reopened.RelayFunctionValue);
        Assert.Equal(RelayHoldingTime.For3Seconds, reopened.RelayHoldingTimeValue);
    }

    [Fact]
    public async Task The_device_time_is_set_to_the_phone_s_time()
    {
        var settings = await BleAppUnderTest.OpenTab<ApplianceSettingsHetsbtViewModel>(await BleAppUnderTest.ApplianceOf(MockCodes.BestCaseHETS24BLE));

        await settings.SetTimeCommand.ExecuteAsync();

        // The range ends at the moment of the check, so the device date must lie within the minute
        // before it.
        Assert.InRange(settings.DeviceDate, DateTime.Now.AddMinutes(-1), DateTime.Now);
        Assert.Null(settings.ErrorMessage);
    }

    private static async Task<ChannelSettingsViewModel> OpenChannelSettings(ApplianceSettingsHetsbtViewModel settings, int cell)
    {
        settings.TriggerShowChannelSettingsCommand.Execute(cell);
        var channel = await BleAppUnderTest.NextShown<ChannelSettingsViewModel>();
        // The channel page reads its values after it is shown, so callers get it only when it is
        // no longer busy.
        await BleAppUnderTest.Until(() => !channel.Busy, "the channel settings are read from the operator");
        return channel;
    }

    /// <summary>
    /// The user taps the setting's cell and answers the page's dialog of its choices.
    /// </summary>
    private static async Task Pick(ChannelSettingsViewModel channel, byte setting, string answer)
    {
        // The current PersistanceCompleted task is kept, so that a new one shows that a store has
        // started.
        var stored = channel.PersistanceCompleted;
        await BleAppUnderTest.Answering(answer + "\n", async () =>
        {
            // The sender stands for the tapped cell.
            channel.TriggerChangeValueCommand.Execute(new SelectableValueContainer(setting, new object()));
            await BleAppUnderTest.Until(() => channel.PersistanceCompleted != stored, "the picked value is being stored");
        });
        // This is awaited outside Answering, so Pick returns only after the write has finished.
        await channel.PersistanceCompleted;
    }
}
