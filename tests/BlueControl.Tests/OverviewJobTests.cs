/*
 * Drives the maintenance overview of the app against a mock control in three tests: reading the
 * control information list, resetting the maintenance interval, and saving a DoP number. Each test
 * builds its own host through OpenOverviewAsync. That helper connects as service, waits for the
 * service page and loads its overview before the test acts on it.
 */
using System.Globalization;
using Torvitec.BlueControl.Core.DoP;
using Torvitec.BlueControl.Core.ServiceAndMaintenance;
using Strings = Torvitec.BlueControl.Core.Localization.Strings;

namespace BlueControl.Tests;

public class OverviewJobTests
{
    [Fact]
    public async Task The_control_information_shows_the_counters_its_rows_name()
    {
        var (host, overview) = await OpenOverviewAsync();

        await overview.ShowControlInformationCommand.ExecuteAsync();
        var information = await host.WaitFor<ControlInformationListViewModel>();
        await BlueControlUnderTest.ShowAndLoad(information);

        // ToDictionary throws on a repeated label, so every row label on this page must be unique;
        // the expected values are those the mock control reports.
        var rows = information.Content.OfType<ValueInfoViewModel>().ToDictionary(r => r.Label, r => r.Value);
        Assert.Equal("EE001780-03.aa", rows[Strings.ServiceAndMaintenanceHeaderRowControlSoftwareVersion]);
        Assert.Equal("40", rows[Strings.ServiceAndMaintenanceOverviewStatisticsPowerOnCount]);
        Assert.Equal("3", rows[Strings.ServiceAndMaintenanceOverviewStatisticsRelearningTripForce]);
        Assert.Equal("2", rows[Strings.ServiceAndMaintenanceOverviewStatisticsRelearningTripPosition]);
        Assert.Equal("1500", rows[Strings.ServiceAndMaintenanceOverviewStatisticsCounterDrive]);
        Assert.Equal("7", rows[Strings.ServiceAndMaintenanceOverviewStatisticsCounterReverseDrive]);
    }

    [Fact]
    public async Task A_reset_maintenance_interval_is_recorded_as_todays_maintenance()
    {
        var (_, overview) = await OpenOverviewAsync();
        // Returns null when there is no last-maintenance row, so the first assertion also fails if
        // the row is missing.
        string LastMaintenance() => overview.Content.OfType<ValueInfoViewModel>().FirstOrDefault(r => r.Label == Strings.ServiceAndMaintenanceHeaderRowLastMaintenance)?.Value;
        Assert.Equal(Strings.ServiceAndMaintenanceNeverMaintained, LastMaintenance());

        // The reset's confirmation is read from standard input here, so a "yes" line is queued
        // before the command runs.
        Console.SetIn(new StringReader("yes\n"));
        await overview.ResetMaintenanceIntervalCommand.ExecuteAsync();

        // Built from the local clock in the current culture's date format, the form the row is
        // expected to show.
        var today = DateOnly.FromDateTime(DateTime.Now).ToString(CultureInfo.CurrentCulture);
        // Polls rather than asserting once, since the row may change only after the command has
        // returned.
        await BlueControlUnderTest.Until(() => LastMaintenance() == today, "today's maintenance shows");
    }

    [Fact]
    public async Task A_DoP_number_entered_is_saved_to_the_control_and_shown_again()
    {
        var (host, overview) = await OpenOverviewAsync();
        await overview.ShowDopNumberCommand.ExecuteAsync();
        var page = await host.WaitFor<DopViewModel>();
        Assert.Equal(string.Empty, page.DopNumber);

        page.DopNumber = "ABCD-0123456789T001";
        await page.SaveCommand.ExecuteAsync();
        // Waiting for the service page after saving makes sure the save finished before the DoP
        // page is opened a second time.
        await host.WaitFor<ServiceAndMaintenanceViewModel>();
        await overview.ShowDopNumberCommand.ExecuteAsync();

        Assert.Equal("ABCD-0123456789T001", (await host.WaitFor<DopViewModel>()).DopNumber);
    }

    /// <summary>
    /// Starts a fresh host and returns it with a loaded overview, ready for commands.
    /// </summary>
    private static async Task<(BlueControlUnderTest, MaintenanceOverviewViewModel)> OpenOverviewAsync()
    {
        var host = BlueControlUnderTest.Start();
        await host.ScanAsServiceAsync("mock:control560:wa500fu:bestcase:teached");
        var overview = (await host.WaitFor<ServiceAndMaintenanceViewModel>()).OverviewViewModel;
        await BlueControlUnderTest.ShowAndLoad(overview);
        return (host, overview);
    }
}
