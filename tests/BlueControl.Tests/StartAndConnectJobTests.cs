using Torvitec.BlueControl.Core.Authorization.ViewModels;
using Torvitec.BlueControl.Core.Commissioning;
using Torvitec.BlueControl.Core.DataCodes.Scanning;

namespace BlueControl.Tests;

public class StartAndConnectJobTests
{
    [Fact]
    public async Task App_starts_on_role_selection_and_the_operator_goes_to_the_scanner()
    {
        var host = BlueControlTestHost.Start();
        var selectRole = await host.WaitFor<SelectRoleViewModel>();

        await selectRole.ProceedAsOperatorCommand.ExecuteAsync();

        await host.WaitFor<ScanDataCodeAndConnectViewModel>();
    }

    [Fact]
    public async Task Scanning_an_unteached_mock_control_connects_and_offers_commissioning()
    {
        var host = BlueControlTestHost.Start();

        await host.ScanAsServiceAsync("mock:control560:wa500fu:bestcase");

        var commissioning = await host.WaitFor<SelectKindOfCommissioningViewModel>();
        Assert.True(commissioning.CanScanCode);
    }
}
