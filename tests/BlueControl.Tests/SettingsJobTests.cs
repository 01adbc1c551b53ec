using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Menus;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.ServiceAndMaintenance;

namespace BlueControl.Tests;

public class SettingsJobTests
{
    [Fact]
    public async Task A_changed_menu_value_is_sent_to_the_control_and_a_later_change_reverted()
    {
        var host = BlueControlTestHost.Start();
        await host.ScanAsServiceAsync("mock:control560:wa500fu:bestcase:teached");
        var settings = (await host.WaitFor<ServiceAndMaintenanceViewModel>()).SettingsViewModel;
        await BlueControlTestHost.ShowAndLoad(settings);
        var doorType = settings.Menus.Single(m => m.MenuIndex == MenuIndex.GateType);

        await doorType.UpdateValue(1, ValueOrigin.UserInitiated);
        await settings.SendSettingsCommand.ExecuteAsync();
        await doorType.UpdateValue(0, ValueOrigin.UserInitiated);
        await settings.RevertChangesCommand.ExecuteAsync();

        var sent = await settings.Context.Device.LoadPropertiesAsync(new byte[] { MenuIndex.GateType });
        Assert.Equal(1, sent[MenuIndex.GateType].First());
        Assert.Equal(1, settings.Context.Lifecycle.Values.Single(v => v.Index == MenuIndex.GateType).Value);
        Assert.False(settings.Context.Lifecycle.HasPendingChanges());
        Assert.Equal("Torart", doorType.Name);
    }
}
