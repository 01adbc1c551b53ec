using System.Windows.Input;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking;
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Configuration;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Commissioning;
using Torvitec.BlueControl.Core.Menus;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.ServiceAndMaintenance;

namespace BlueControl.Tests;

public class CommissioningJobTests
{
    [Fact]
    public async Task An_unteached_control_is_commissioned_through_the_setup_wizard()
    {
        var (host, kind, overview) = await WalkSetupWizardAsync();

        ((ICommand)overview.FooterViewModel.Command).Execute(null);

        await host.WaitFor<ServiceAndMaintenanceViewModel>();
        var properties = await kind.Context.Device.LoadPropertiesAsync(new byte[] { MenuIndex.GateType });
        Assert.Equal(1, properties[MenuIndex.GateType].First());
    }

    [Fact]
    public async Task A_commissioning_the_control_refuses_is_rolled_back_so_the_changes_stay_pending()
    {
        var (host, kind, overview) = await WalkSetupWizardAsync();
        ((IMockDevice)kind.Context.Device.UnderlyingDevice).Behaviour = CallbackBehaviour.Fail;

        ((ICommand)overview.FooterViewModel.Command).Execute(null);
        await Task.Delay(3000);

        Assert.Same(overview, host.Presenter.Top);
        Assert.True(kind.Context.Lifecycle.HasPendingChanges());
        Assert.Equal(1, kind.Context.Lifecycle.Values.Single(v => v.Index == MenuIndex.GateType).Value);
    }

    private static async Task<(BlueControlTestHost, SelectKindOfCommissioningViewModel, OverviewInitialMenuSettingsViewModel)> WalkSetupWizardAsync()
    {
        var host = BlueControlTestHost.Start();
        await host.ScanAsServiceAsync("mock:control560:wa500fu:bestcase");
        var kind = await host.WaitFor<SelectKindOfCommissioningViewModel>();
        await kind.OpenManualCommissioningCommand.ExecuteAsync();
        while (host.Presenter.Top is MenuBaseViewModel menu)
        {
            if (menu.MenuIndex == MenuIndex.GateType)
                await menu.UpdateValue(1, ValueOrigin.UserInitiated);
            await menu.OpenNextViewCommand.ExecuteAsync();
        }
        return (host, kind, await host.WaitFor<OverviewInitialMenuSettingsViewModel>());
    }
}
