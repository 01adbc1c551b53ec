/*
 * These tests commission mock controls on the service engineer's path. An untaught mock leads to
 * the page that chooses the kind of commissioning, where the setup is made with the wizard, a door
 * data code or a saved template. Each test then sends the setup and reads the values back from the
 * device. WalkSetupWizardAsync taps through the setup pages until the overview is on top, and
 * TransmitAsync sends the setup and returns the connected device. Questions the app asks are
 * answered through Console.In, which the tests set before the step that asks.
 */
using MvvmCross.ViewModels;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.App.Core.Models.Scanning.DataCodes;
using Torvitec.BlueControl.Core.Authorization.ViewModels;
using Torvitec.BlueControl.Core.Commissioning;
using Torvitec.BlueControl.Core.DataCodes.Scanning;
using Torvitec.BlueControl.Core.Menus;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.ServiceAndMaintenance;
using Torvitec.BlueControl.Core.Templating.ViewModels;
using MvvmCross.Commands;

namespace BlueControl.Tests;

public class CommissioningJobTests
{
    [Fact]
    public async Task An_unteached_control_is_commissioned_through_the_setup_wizard()
    {
        var host = BlueControlUnderTest.Start();
        var kind = await ConnectUnteachedAsync(host);
        await kind.OpenManualCommissioningCommand.ExecuteAsync();

        var device = await TransmitAsync(host, await WalkSetupWizardAsync(host, doorType: 1));

        // LoadPropertiesAsync returns values keyed by menu index; the first value of the gate type
        // must be the type chosen in the wizard.
        Assert.Equal(1, (await device.LoadPropertiesAsync(new byte[] { MenuIndex.GateType }))[MenuIndex.GateType].First());
    }

    [Fact]
    public async Task A_door_data_code_fills_the_setup_and_its_DoP_number_is_written_to_the_control()
    {
        var host = BlueControlUnderTest.Start();
        var kind = await ConnectUnteachedAsync(host);
        // The command is started but not awaited, because it completes only after the scanner it
        // opens has a result.
        var opening = kind.OpenDoorDataCodeScannerCommand.ExecuteAsync();
        var scanner = await host.WaitFor<ScanGateInfoDataCodeViewModel>();
        await scanner.ScanResultCommand.ExecuteAsync(DataCodeScanResult.FromQrCode("ABCD-0123456789T001$BND$G1$R60$T1$A500"));
        await opening;

        // No door type is passed, so every wizard page keeps the values filled from the scanned
        // code.
        var device = await TransmitAsync(host, await WalkSetupWizardAsync(host, doorType: null));

        // The expected values, gate type 1 and 500 cycles, and the DoP number below all come from
        // the scanned code.
        var properties = await device.LoadPropertiesAsync(new byte[] { MenuIndex.GateType, MenuIndex.Cycles });
        Assert.Equal(1, properties[MenuIndex.GateType].First());
        Assert.Equal(500, properties[MenuIndex.Cycles].First());
        Assert.Equal("ABCD-0123456789T001", await device.GetDOPNumberAsync());
    }

    [Fact]
    public async Task A_template_saved_from_one_control_commissions_another()
    {
        var host = BlueControlUnderTest.Start();
        await host.ScanAsServiceAsync("mock:control560:wa500fu:bestcase:teached");
        var source = await host.WaitFor<ServiceAndMaintenanceViewModel>();
        await BlueControlUnderTest.ShowAndLoad(source.SettingsViewModel);
        await source.SettingsViewModel.Menus.Single(m => m.MenuIndex == MenuIndex.GateType).UpdateValue(1, ValueOrigin.UserInitiated);
        // A fresh name per run, so the template lookup can't pick up a template saved by an
        // earlier run.
        var name = "Door " + Guid.NewGuid().ToString("N");
        // The template's name is read from Console.In when the template is saved.
        Console.SetIn(new StringReader(name + "\n"));
        await source.SettingsViewModel.SaveTemplateCommand.ExecuteAsync();
        // "yes" answers the question the disconnect asks, and the role page then shows again.
        Console.SetIn(new StringReader("yes\n"));
        await source.DisconnectCommand.ExecuteAsync();
        await host.WaitFor<SelectRoleViewModel>();

        var kind = await ConnectUnteachedAsync(host);
        var opening = kind.OpenTemplateSelectionCommand.ExecuteAsync();
        var selection = await host.WaitFor<TemplateSelectionViewModel>();
        // After a template is picked, the setup overview is on top directly, without the wizard
        // pages.
        await selection.ItemClickResultCommand.ExecuteAsync(await TemplateJobTests.ItemAsync(selection, name));
        await opening;
        var device = await TransmitAsync(host, await host.WaitFor<OverviewInitialMenuSettingsViewModel>());

        Assert.Equal(1, (await device.LoadPropertiesAsync(new byte[] { MenuIndex.GateType }))[MenuIndex.GateType].First());
    }

    [Fact]
    public async Task A_commissioning_whose_learning_trip_fails_is_rolled_back_to_be_sent_again()
    {
        var host = BlueControlUnderTest.Start();
        await host.ScanAsServiceAsync("mock:control560:wa500fu:failslearningtrip:bestcase");
        var kind = await host.WaitFor<SelectKindOfCommissioningViewModel>();
        await kind.OpenManualCommissioningCommand.ExecuteAsync();
        var overview = await WalkSetupWizardAsync(host, doorType: 1);
        // An empty reader, so any question the app reads from the console while it sends the setup
        // gets no line.
        Console.SetIn(new StringReader(string.Empty));

        await ((IMvxAsyncCommand)overview.FooterViewModel.Command).ExecuteAsync();

        // Even though the learning trip fails, the gate type has already been written to the
        // control.
        Assert.Equal(1, (await kind.Context.Device.LoadPropertiesAsync(new byte[] { MenuIndex.GateType }))[MenuIndex.GateType].First());
        // The value stays in the pending menus, and the same overview stays on top, so the setup
        // can be sent again.
        Assert.Contains(kind.Context.Lifecycle.PendingMenus, m => m.Index == MenuIndex.GateType && m.Value == 1);
        Assert.Same(overview, await host.WaitFor<OverviewInitialMenuSettingsViewModel>());
    }

    private static async Task<SelectKindOfCommissioningViewModel> ConnectUnteachedAsync(BlueControlUnderTest host)
    {
        await host.ScanAsServiceAsync("mock:control560:wa500fu:bestcase");
        return await host.WaitFor<SelectKindOfCommissioningViewModel>();
    }

    /// <summary>
    /// Goes through the setup pages as a user taps through them: the door type page takes the
    /// given type (if any), the others keep their values.
    /// </summary>
    private static async Task<OverviewInitialMenuSettingsViewModel> WalkSetupWizardAsync(BlueControlUnderTest host, short? doorType)
    {
        // done holds the last page acted on, so a page still on top after its command isn't acted
        // on twice.
        for (IMvxViewModel done = null; ;)
        {
            // Asking for any view model returns whatever page is on top; WaitFor throws a
            // TimeoutException if none shows within 20 seconds.
            var top = await host.WaitFor<IMvxViewModel>();
            if (top is OverviewInitialMenuSettingsViewModel overview)
                return overview;
            // Pages that are not menu pages, and the page already handled, are only waited out.
            if (top == done || top is not MenuBaseViewModel menu)
            {
                await Task.Delay(20);
                continue;
            }
            done = menu;
            // On the door type page the option whose value equals doorType is selected; Single
            // fails if there is no such option.
            if (menu.MenuIndex == MenuIndex.GateType && doorType != null)
                ((ListMenuViewModel)menu).MenuParameters.Single(p => p.Value == doorType).ItemSelectedCommand.Execute(null);
            else
                await menu.OpenNextViewCommand.ExecuteAsync();
        }
    }

    private static async Task<Torvitec.App.Core.BlueConnect.Api.Devices.IAsyncDevice> TransmitAsync(BlueControlUnderTest host, OverviewInitialMenuSettingsViewModel overview)
    {
        await ((IMvxAsyncCommand)overview.FooterViewModel.Command).ExecuteAsync();
        // Sending and the learning trip can take a while, so this waits up to 60 seconds for the
        // service page and returns its device.
        return (await host.WaitFor<ServiceAndMaintenanceViewModel>(60)).Context.Device;
    }
}
