/*
 * These tests reach a control either through the operator's list of devices in range or by a
 * scanned mock code. They then watch what happens to the connection: Bluetooth switched off and
 * back on, a mock that drops the link and is reconnected, and a menu's info alert shown on the
 * connected control.
 */
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking;
using Torvitec.BlueControl.Core.Authorization.ViewModels;
using Torvitec.BlueControl.Core.Bluetooth;
using Torvitec.BlueControl.Core.Connection;
using Torvitec.BlueControl.Core.DataCodes.Scanning;
using Torvitec.BlueControl.Core.Discovery;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Android;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.BlueControl.Core.ServiceAndMaintenance;
using Torvitec.BlueControl.Core.Views.Alert;

namespace BlueControl.Tests;

/// <summary>
/// Connecting to a control and what happens to the connection.
/// </summary>
public class ConnectionTests
{
    [Fact]
    public async Task A_control_in_range_is_listed_and_connected_to()
    {
        var host = BlueControlUnderTest.Start();
        await (await host.WaitFor<SelectRoleViewModel>()).ProceedAsOperatorCommand.ExecuteAsync();
        await (await host.WaitFor<ScanDataCodeAndConnectViewModel>()).TextButtonDevicesInRangeCommand.ExecuteAsync();
        var inRange = await host.WaitFor<DiscoverDevicesInRangeViewModel>();

        // The command toggles the setting, so it runs only when mocks are hidden.
        if (!inRange.ShouldDisplayMocks)
            inRange.ToggleDisplayMocksCommand.Execute(null);
        // The first taught mock is picked; a taught control leads straight to the service page.
        await inRange.ItemClickResultCommand.ExecuteAsync(inRange.DeviceViewModels.OfType<ConnectableMockDeviceViewModel>().First(d => ((IMockDevice)d.Model).IsTeached));

        await host.WaitFor<ServiceAndMaintenanceViewModel>();
    }

    [Fact]
    public async Task Bluetooth_switched_off_shows_the_unavailable_page_until_it_is_back()
    {
        var host = BlueControlUnderTest.Start();
        await host.ScanAsServiceAsync("mock:control560:wa500fu:bestcase:teached");
        await host.WaitFor<ServiceAndMaintenanceViewModel>();
        // The phone's own adapter is switched, not a mock.
        var adapter = ((BluetoothManager)Application.Context.GetSystemService(Context.BluetoothService)).Adapter;

        adapter.Disable();
        try
        {
            await host.WaitFor<BleUnavailableViewModel>();
            await BlueControlUnderTest.Until(() => host.TextOn(Resource.Id.BluetoothErrorDescription) == "Bluetooth is turned off.", "the page tells why");
        }
        finally
        {
            // Bluetooth is switched back on in finally, so later tests have it even if a check
            // above fails.
            adapter.Enable();
        }

        // The same service page must return once Bluetooth is back.
        await host.WaitFor<ServiceAndMaintenanceViewModel>();
    }

    [Fact]
    public async Task A_lost_connection_is_reconnected()
    {
        var host = BlueControlUnderTest.Start();
        await host.ScanAsServiceAsync("mock:control560:wa500fu:bestcase:teached:disconnecting");
        await host.WaitFor<ServiceAndMaintenanceViewModel>();

        // The mock's disconnecting variant drops the link after a while, so this waits up to 30
        // seconds for the lost-connection page.
        var lost = await host.WaitFor<ConnectionLostViewModel>(30);
        await lost.ReconnectCommand.ExecuteAsync();

        await host.WaitFor<ServiceAndMaintenanceViewModel>();
    }

    [Fact]
    public async Task A_menu_shows_its_info()
    {
        var host = BlueControlUnderTest.Start();
        await host.ScanAsServiceAsync("mock:control560:wa500fu:bestcase:teached");
        var settings = (await host.WaitFor<ServiceAndMaintenanceViewModel>()).SettingsViewModel;
        // The menus are filled only after the page is shown and loaded, so Single needs
        // ShowAndLoad first.
        await BlueControlUnderTest.ShowAndLoad(settings);
        await settings.Menus.Single(m => m.MenuIndex == MenuIndex.GateType).OpenDetailViewCommand.ExecuteAsync();
        var menu = await host.WaitFor<MenuBaseViewModel>();

        menu.ShowInfoCommand.Execute(null);

        var info = await host.WaitFor<AlertViewModel>();
        Assert.False(string.IsNullOrEmpty(info.Message));
        // The alert page must show the same text as its view model's message.
        Assert.Equal(info.Message, host.TextOn(Resource.Id.activity_alert_message_text_view));
    }
}
