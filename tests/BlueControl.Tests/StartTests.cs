using Torvitec.BlueControl.Core.Authorization.ViewModels;

namespace BlueControl.Tests;

public class StartTests
{
    [Fact]
    public async Task App_starts_on_the_role_page()
    {
        var host = BlueControlTestHost.Start();

        await host.WaitFor<SelectRoleViewModel>();
    }
}
