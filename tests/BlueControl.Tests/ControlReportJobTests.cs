using Torvitec.BlueControl.Core.ServiceAndMaintenance;
using Xamarin.Essentials;

namespace BlueControl.Tests;

public class ControlReportJobTests
{
    [Fact]
    public async Task The_control_report_is_written_as_html_and_excel_files()
    {
        var host = BlueControlTestHost.Start();
        await host.ScanAsServiceAsync("mock:control560:wa500fu:bestcase:teached");
        var overview = (await host.WaitFor<ServiceAndMaintenanceViewModel>()).OverviewViewModel;
        await BlueControlTestHost.ShowAndLoad(overview);
        var before = DateTime.Now.AddSeconds(-1);

        await overview.ShareControlReportCommand.ExecuteAsync();

        var written = new DirectoryInfo(FileSystem.CacheDirectory).GetFiles("Report_*").Where(f => f.LastWriteTime >= before).ToList();
        var html = File.ReadAllText(Assert.Single(written, f => f.Extension == ".html").FullName);
        Assert.Contains("<style>", html);
        Assert.Contains("function openTab", html);
        Assert.True(Assert.Single(written, f => f.Extension == ".xlsx").Length > 0);
    }
}
