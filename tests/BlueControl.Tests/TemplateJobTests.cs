using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.ServiceAndMaintenance;
using Torvitec.BlueControl.Core.Templating;
using Torvitec.BlueControl.Core.Templating.ViewModels;
using Xamarin.Essentials;

namespace BlueControl.Tests;

public class TemplateJobTests
{
    [Fact]
    public async Task A_template_made_from_the_settings_is_exported_and_imported_back()
    {
        var host = BlueControlTestHost.Start();
        await host.ScanAsServiceAsync("mock:control560:wa500fu:bestcase:teached");
        var settings = (await host.WaitFor<ServiceAndMaintenanceViewModel>()).SettingsViewModel;
        await BlueControlTestHost.ShowAndLoad(settings);
        var templates = host.IoC.Resolve<ITemplateService>();

        Console.SetIn(new StringReader("Vorlage 1\n"));
        await settings.SaveTemplateCommand.ExecuteAsync();
        var saved = await templates.LoadTemplateWithName("Vorlage 1");
        await host.IoC.Resolve<ITemplateExportService>().ShareAsync(saved);
        await templates.Delete(saved.Configuration);
        var exported = Path.Combine(FileSystem.CacheDirectory, "Vorlage_1.bluecontrol");
        _ = host.IoC.Resolve<ITemplateImportService>().ImportTemplateAsync(File.OpenRead(exported));
        await (await host.WaitFor<TemplateImportViewModel>()).CreateTemplateCommand.ExecuteAsync();

        var imported = (await templates.LoadTemplateWithName("Vorlage 1")).Configuration;
        Assert.NotNull(imported);
        Assert.Contains(imported.MenuValues, v => v.Index == MenuIndex.GateType);
        Assert.All(imported.MenuValues, v => Assert.Contains(v, saved.Snapshot));
    }
}
