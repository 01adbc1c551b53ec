/*
 * Checks that a wrong service password keeps the user on the password page with an error shown,
 * and that the service role stays ungranted.
 */
using Torvitec.BlueControl.Core.Authorization;
using Torvitec.BlueControl.Core.Authorization.ViewModels;

namespace BlueControl.Tests;

public class PasswordRuleTests
{
    [Fact]
    public async Task A_wrong_service_password_is_refused_and_grants_no_role()
    {
        var host = BlueControlUnderTest.Start();
        // Not awaited; the test waits for the password page to appear instead.
        _ = (await host.WaitFor<SelectRoleViewModel>()).ProceedAsServiceEngineerCommand.ExecuteAsync();
        var login = await host.WaitFor<PasswordEntryViewModel>();

        login.PasswordEntry = "not the password";
        await login.AuthorizationCommand.ExecuteAsync();

        Assert.True(login.HasErrorMessage);
        // The same instance means no navigation happened after the refused login.
        Assert.Same(login, await host.WaitFor<PasswordEntryViewModel>());
        Assert.False(host.IoC.Resolve<IAuthorizationService>().CurrentContext.IsGranted(Role.Service));
    }
}
