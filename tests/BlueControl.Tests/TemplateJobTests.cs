/*
 * Runs the service role's template jobs in one sequence: creating a template from a control and an
 * engine choice, refusing a second template with the same name, editing, exporting to a file,
 * deleting, and importing that file back. Pages are reached through commands and awaited with
 * WaitFor. The list view model is fetched again each time it comes back on top, so later steps act
 * on the list that is shown. Confirmations read yes from the console input.
 */
using Android.App;
using Android.Content;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Android.Activities;
using Torvitec.BlueControl.Core.Authorization;
using Torvitec.BlueControl.Core.Authorization.ViewModels;
using Torvitec.BlueControl.Core.DataCodes.Scanning;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Sharing;
using Torvitec.BlueControl.Core.Templating;
using Torvitec.BlueControl.Core.Templating.ViewModels;
using Xamarin.Essentials;
using Strings = Torvitec.BlueControl.Core.Localization.Strings;

namespace BlueControl.Tests;

public class TemplateJobTests
{
    /// <summary>
    /// Menu 11 is kept under this name as the second value the test changes and checks.
    /// </summary>
    private static readonly MenuIndex OperatingMode = (MenuIndex)11;

    [Fact]
    public async Task A_template_is_created_edited_exported_deleted_and_imported_back()
    {
        var host = BlueControlUnderTest.Start();
        await host.IoC.Resolve<IAuthorizationService>().CurrentContext.Grant(Role.Service);
        await (await host.WaitFor<SelectRoleViewModel>()).ProceedAsServiceEngineerCommand.ExecuteAsync();
        // The scanner's bottom button opens the template list.
        await (await host.WaitFor<ScanDataCodeAndConnectViewModel>()).BottomButtonCommand.ExecuteAsync();
        var list = await host.WaitFor<TemplateSelectionViewModel>();
        // A new GUID in the name keeps it apart from templates other tests left in the same app
        // data.
        var name = "Door-" + Guid.NewGuid().ToString("N");

        // Builds a new template up to the point of saving: the 560 control, the WA500FU engine,
        // the shared name and GateType set to 1.
        async Task<TemplateConfigurationViewModel> NamedNewTemplate()
        {
            await list.OpenNewTemplateViewCommand.ExecuteAsync();
            var controls = await host.WaitFor<ControlSelectionViewModel>();
            await controls.ItemClickResultCommand.ExecuteAsync(controls.Items.Single(i => ((ControlItemViewModel)i).Model == WellknownControl.Torsteuerung560));
            var engines = await host.WaitFor<EngineSelectionViewModel>();
            await engines.ItemClickResultCommand.ExecuteAsync(engines.Items.Single(i => ((EngineItemViewModel)i).Model == WellknownEngine.WA500FU));
            var template = await host.WaitFor<TemplateConfigurationViewModel>();
            template.HeaderViewModel.TemplateName = name;
            await template.Menus.Single(m => m.MenuIndex == MenuIndex.GateType).UpdateValue(1, ValueOrigin.UserInitiated);
            return template;
        }

        var created = await NamedNewTemplate();
        await created.CreateTemplateCommand.ExecuteAsync();
        Assert.Null(created.HeaderViewModel.InvalidTemplateNameErrorString);
        list = await host.WaitFor<TemplateSelectionViewModel>();

        // Another new template may not take the name, though its value change stored it so named.
        var twin = await NamedNewTemplate();
        // Saving the twin fails with the name error, and discarding it is answered yes so the list
        // comes back.
        await twin.CreateTemplateCommand.ExecuteAsync();
        Assert.Equal(Strings.TemplateConfigurationTemplateNameAlreadyUsedError, twin.HeaderViewModel.InvalidTemplateNameErrorString);
        Console.SetIn(new StringReader("yes\n"));
        await twin.DiscardChangesCommand.ExecuteAsync();
        list = await host.WaitFor<TemplateSelectionViewModel>();

        await list.ItemClickResultCommand.ExecuteAsync(await ItemAsync(list, name));
        var edited = await host.WaitFor<TemplateConfigurationViewModel>();
        // The edit changes OperatingMode to 1, so the imported copy can later show that the edit
        // was exported.
        await edited.Menus.Single(m => m.MenuIndex == OperatingMode).UpdateValue(1, ValueOrigin.UserInitiated);
        await edited.CreateTemplateCommand.ExecuteAsync();
        list = await host.WaitFor<TemplateSelectionViewModel>();

        // Editing mode is on for the click, so the click selects the item that the export then
        // writes out.
        list.StartEditingModeCommand.Execute();
        await list.ItemClickResultCommand.ExecuteAsync(await ItemAsync(list, name));
        await list.ExportSelectedTemplatesCommand.ExecuteAsync(SharingApp.User);
        // Editing mode is started again and the item selected anew before the delete, which is
        // answered yes.
        list.StartEditingModeCommand.Execute();
        await list.ItemClickResultCommand.ExecuteAsync(await ItemAsync(list, name));
        Console.SetIn(new StringReader("yes\n"));
        await list.DeleteSelectedTemplatesCommand.ExecuteAsync();
        Assert.DoesNotContain(list.FilteredTemplates, t => t.Model.TemplateName == name);

        // The user opens the shared file with the app: Android starts its import page.
        Application.Context.StartActivity(new Intent(Application.Context, typeof(TemplateImportLoadingActivity))
        {
            Action = Intent.ActionView,
            Type = "text/xml",
            Data = Android.Net.Uri.Parse(Path.Combine(FileSystem.CacheDirectory, name + ".bluecontrol")),
        });
        // The import page reads the file at the cache path named after the template with the
        // .bluecontrol extension.
        await (await host.WaitFor<TemplateImportViewModel>()).CreateTemplateCommand.ExecuteAsync();
        list = await host.WaitFor<TemplateSelectionViewModel>();
        await list.ItemClickResultCommand.ExecuteAsync(await ItemAsync(list, name));

        var imported = await host.WaitFor<TemplateConfigurationViewModel>();
        // Both values come back selected as 1: GateType from the creation and OperatingMode from
        // the edit.
        foreach (var index in new[] { MenuIndex.GateType, OperatingMode })
            Assert.Equal(1, ((ListMenuViewModel)imported.Menus.Single(m => m.MenuIndex == index)).MenuParameters.Single(p => p.IsSelected).Value);
    }

    [Fact]
    public async Task A_file_without_templates_is_refused_before_any_login_is_asked_for()
    {
        var host = BlueControlUnderTest.Start();
        // No answer lines are given, so the import must end without any prompt being answered.
        Console.SetIn(new StringReader(""));

        // The document has a templates root element but holds no template inside it.
        var status = await host.IoC.Resolve<ITemplateImportService>().ImportTemplateAsync("<templates/>");

        Assert.Equal(TemplateImportStatus.Failure, status);
    }

    /// <summary>
    /// The list reloads as it comes back on top; a person waits for the template to show.
    /// </summary>
    internal static async Task<TemplateItemViewModel> ItemAsync(TemplateSelectionViewModel list, string name)
    {
        // Single after the wait throws if two templates share the name, which the GUID names
        // avoid.
        await BlueControlUnderTest.Until(() => list.FilteredTemplates.Any(t => t.Model.TemplateName == name), "the template shows");
        return list.FilteredTemplates.Single(t => t.Model.TemplateName == name);
    }
}
