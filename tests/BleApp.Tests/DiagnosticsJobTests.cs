/*
 * Reads basic and extended diagnostics and the device log from mock operators through the tabs and
 * pages a user would open, then checks the view models, the rows the pages show and what storage
 * keeps. Each refresh is started by executing its command without awaiting, after which the test
 * polls Busy or the loaded items through Until. The asserted counts are the values the best-case
 * mock codes yield.
 */
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Codes;
using Torvitec.App.Core.DiagnosticModels;
using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Core.Models.Persistance;
using Torvitec.BleApp.Android;
using Torvitec.BleApp.Android.Views.ViewHolders;
using Torvitec.BleApp.Core.ViewModels;
using Torvitec.BleApp.Core.ViewModels.DiagnosticsData;
using Torvitec.BleApp.Core.ViewModels.TabOverview;

namespace BleApp.Tests;

[Collection("DependencyService")]
public class DiagnosticsJobTests
{
    [Theory]
    [InlineData(MockCodes.BestCaseSilentdrive2)]
    [InlineData(MockCodes.BestCaseRollMatic2)]
    public async Task Basic_diagnostics_are_read_from_the_operator(string code)
    {
        // The shared silent drive is added first; for the silent drive case ApplianceOf then
        // returns that same cached appliance.
        await BleAppUnderTest.Appliance;
        var diagnostics = await BleAppUnderTest.OpenTab<BasicDiagnosticsDataViewModel>(await BleAppUnderTest.ApplianceOf(code));

        // Execute does not wait for the read, so Busy is polled until it drops.
        diagnostics.TriggerRefreshDiagnosticsDataCommand.Execute(null);

        await BleAppUnderTest.Until(() => !diagnostics.Busy, "the refresh ends");
        Assert.Null(diagnostics.ErrorMessage);
        Assert.Equal(12L, diagnostics.IncompleteDoorCycles);
        // The operator's maintenance limit is far from reached.
        Assert.False(Assert.IsType<DiagnosticsItemServiceViewModel>(Assert.Single(diagnostics.ServiceIndicators)).ServiceNecessary);
        // The page must show exactly one service row, bound to a diagnostics item holder.
        Assert.IsType<DiagnosticsItemViewHolder>(Assert.Single(await BleAppUnderTest.Rows(diagnostics, Resource.Id.service_indicators_recycler_view)));

        // The stored service data keep their dates.
        var appliance = await BleAppUnderTest.ApplianceOf(code);
        // Read straight from the repository, not from the service's known devices, so the check
        // covers what the refresh persisted.
        var stored = (await BleAppUnderTest.Resolve<IRepository<IAppliance>>().FetchAsync()).Single(a => a.DeviceId == appliance.DeviceId);
        var rows = stored.UserConfiguration.DiagnosticsDataSetModel.ServiceData.Cast<DiagnosticsServiceDataItemModel>().ToList();
        // At least one service row has a real timestamp; the next line requires each row's text to
        // be its timestamp's long date, so the two stay in step.
        Assert.Contains(rows, r => r.GetTimestamp() != DateTime.MinValue);
        Assert.All(rows, r => Assert.Equal(r.GetTimestamp().ToLongDateString(), r.DiscriptionText));
    }

    [Fact]
    public async Task Extended_diagnostics_are_read_from_the_operator()
    {
        var diagnostics = await BleAppUnderTest.OpenTab<BasicDiagnosticsDataViewModel>(await BleAppUnderTest.ApplianceOf(MockCodes.BestCaseRollMatic2));
        diagnostics.ShowExtendedDiagnosticsData.Execute(null);
        // The extended page opens by navigation; NextShown picks it up from the shown views.
        var extended = await BleAppUnderTest.NextShown<ExtendedDiagnosticsDataViewModel>();

        extended.TriggerRefreshDiagnosticsDataCommand.Execute(null);

        await BleAppUnderTest.Until(() => !extended.Busy, "the refresh ends");
        Assert.Null(extended.ErrorMessage);
        Assert.Equal(1200u, extended.CompleteDoorCycles);
        Assert.All(await BleAppUnderTest.Rows(extended, Resource.Id.last_errors_recycler_view), row => Assert.IsType<DiagnosticsItemViewHolder>(row));
    }

    [Fact]
    public async Task The_device_log_lists_the_operator_s_entries()
    {
        var diagnostics = await BleAppUnderTest.OpenTab<BasicDiagnosticsDataViewModel>(await BleAppUnderTest.ApplianceOf(MockCodes.BestCaseRollMatic2));
        diagnostics.TriggerShowDeviceLogListCommand.Execute(null);
        var log = await BleAppUnderTest.NextShown<DeviceLogItemListViewModel>();

        // Waits for either items or an error so a failed read ends the wait early; the next line
        // then requires that no error was set.
        await BleAppUnderTest.Until(() => log.DeviceLogItems?.Count > 0 || log.HasErrorMessage, "the log is read");
        Assert.Null(log.ErrorMessage);
        Assert.Equal(11, log.DeviceLogItems!.Count);
        Assert.All(await BleAppUnderTest.Rows(log, Resource.Id.gateway_log_list), row => Assert.IsType<DeviceLogViewHolder>(row));
    }
}
