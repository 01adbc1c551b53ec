/*
 * This test shares a connected control's report while Console.Out is redirected. The captured text
 * must hold the power-on count. The report files written in the cache directory during the test
 * must be one HTML file, with a style block and a tab script, and one Excel workbook whose sheet
 * ids are at least one and not repeated.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Torvitec.BlueControl.Core.ServiceAndMaintenance;
using Xamarin.Essentials;
using Strings = Torvitec.BlueControl.Core.Localization.Strings;

namespace BlueControl.Tests;

public class ControlReportJobTests
{
    [Fact]
    public async Task The_control_report_is_mailed_as_text_with_html_and_excel_files()
    {
        var host = BlueControlUnderTest.Start();
        await host.ScanAsServiceAsync("mock:control560:wa500fu:bestcase:teached");
        var overview = (await host.WaitFor<ServiceAndMaintenanceViewModel>()).OverviewViewModel;
        await BlueControlUnderTest.ShowAndLoad(overview);
        // One second back, so a report file written in the same second as this line still counts
        // as new.
        var before = DateTime.Now.AddSeconds(-1);
        var mail = new StringWriter();
        var console = Console.Out;
        // The mail text is printed to Console.Out, so it is captured here and the old writer is
        // restored in finally.
        Console.SetOut(mail);

        try { await overview.ShareControlReportCommand.ExecuteAsync(); }
        finally { Console.SetOut(console); }

        // The mock control reports 40 power-ons, with a tab after the label.
        Assert.Contains(Strings.ServiceAndMaintenanceOverviewStatisticsPowerOnCount + ":\t40", mail.ToString());
        // Only Report_ files written since the start are taken, so reports from earlier runs are
        // skipped.
        var written = new DirectoryInfo(FileSystem.CacheDirectory).GetFiles("Report_*").Where(f => f.LastWriteTime >= before).ToList();
        var html = File.ReadAllText(Assert.Single(written, f => f.Extension == ".html").FullName);
        Assert.Contains("<style>", html);
        Assert.Contains("function openTab", html);
        var excel = Assert.Single(written, f => f.Extension == ".xlsx");
        Assert.True(excel.Length > 0);
        // The workbook numbers its sheets from one, each once.
        using var workbook = SpreadsheetDocument.Open(excel.FullName, false);
        var sheetIds = workbook.WorkbookPart.Workbook.Sheets.Elements<Sheet>().Select(s => s.SheetId.Value).ToList();
        Assert.NotEmpty(sheetIds);
        Assert.All(sheetIds, id => Assert.True(id >= 1, $"sheet id {id}"));
        // Comparing the count with the count of distinct ids shows that no id is used twice.
        Assert.Equal(sheetIds.Count, sheetIds.Distinct().Count());
    }
}
