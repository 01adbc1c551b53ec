/*
 * Checks connecting to mock controls from the scanner. Each test starts on the role page, goes in
 * either by the service path with a scanned code or as operator, and waits for the page that step
 * leads to. Device identity is compared through the string form of DeviceIdentifier.
 */
using Torvitec.App.Core.Models.Scanning.DataCodes;
using Torvitec.BlueControl.Core.Authorization.ViewModels;
using Torvitec.BlueControl.Core.DataCodes.Scanning;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.ServiceAndMaintenance;

namespace BlueControl.Tests;

public class StartAndConnectJobTests
{
    [Fact]
    public async Task Two_controls_are_connected_one_after_the_other()
    {
        var host = BlueControlUnderTest.Start();
        await host.ScanAsServiceAsync("mock:control560:wa500fu:bestcase:teached");
        var first = await host.WaitFor<ServiceAndMaintenanceViewModel>();
        Assert.Equal(new DeviceIdentifier(WellknownControl.Torsteuerung560, WellknownEngine.WA500FU).ToString(), first.Context.Device.GetDeviceIdentifier().ToString());

        // The disconnect asks for confirmation, which is answered yes from the console input, and
        // leads back to the role page before the second scan.
        Console.SetIn(new StringReader("yes\n"));
        await first.DisconnectCommand.ExecuteAsync();
        await host.WaitFor<SelectRoleViewModel>();
        await host.ScanAsServiceAsync("mock:control545:ito500fu:bestcase:teached");

        var second = await host.WaitFor<ServiceAndMaintenanceViewModel>();
        Assert.Equal(new DeviceIdentifier(WellknownControl.Torsteuerung545, WellknownEngine.ITO500FU).ToString(), second.Context.Device.GetDeviceIdentifier().ToString());
    }

    [Fact]
    public async Task The_scanner_ends_initializing_once_its_permissions_are_checked()
    {
        var host = BlueControlUnderTest.Start();
        await (await host.WaitFor<SelectRoleViewModel>()).ProceedAsOperatorCommand.ExecuteAsync();
        var scanner = await host.WaitFor<ScanDataCodeAndConnectViewModel>();

        // The scanner has to leave its initializing state by itself once its permissions are
        // checked.
        await BlueControlUnderTest.Until(() => !scanner.IsInitializing, "the scanner ends initializing");
    }

    [Fact]
    public async Task A_code_that_names_no_control_is_refused_and_scanning_goes_on()
    {
        var host = BlueControlUnderTest.Start();
        // A code that names no control leaves the scanner on top and scanning, and that same
        // scanner then accepts a valid mock code.
        await host.ScanAsServiceAsync("https://example.org/not-a-control");
        var scanner = await host.WaitFor<ScanDataCodeAndConnectViewModel>();
        await BlueControlUnderTest.Until(() => scanner.State == ScanState.Scanning, "the scanner scans on");

        await scanner.ScanResultCommand.ExecuteAsync(DataCodeScanResult.FromQrCode("mock:control560:wa500fu:bestcase:teached"));

        await host.WaitFor<ServiceAndMaintenanceViewModel>();
    }
}
