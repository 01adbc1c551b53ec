/*
 * Exercises the role page and the pages it opens without connecting a control. The tests cover
 * going back from the password page, the imprint, the licence list with one licence text, and the
 * scanner's list of supported controls. Each test starts a fresh host and waits for each page's
 * view model before acting on it.
 */
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.Authorization.ViewModels;
using Torvitec.BlueControl.Core.DataCodes.Scanning;
using Torvitec.BlueControl.Core.ViewModels;

namespace BlueControl.Tests;

/// <summary>
/// The role page and the pages its menus open.
/// </summary>
public class StartTests
{
    [Fact]
    public async Task Back_from_the_password_page_leaves_the_role_buttons_working()
    {
        var host = BlueControlUnderTest.Start();
        var roles = await host.WaitFor<SelectRoleViewModel>();
        // Started without awaiting; arrival of the password page marks the navigation.
        _ = roles.ProceedAsServiceEngineerCommand.ExecuteAsync();
        await host.WaitFor<PasswordEntryViewModel>();

        host.Back();

        await host.WaitFor<SelectRoleViewModel>();
        // The button may not accept a command straight after going back, so the test polls
        // CanExecute before firing it again; the final wait proves it navigates once more.
        await BlueControlUnderTest.Until(() => roles.ProceedAsServiceEngineerCommand.CanExecute(), "the service button answers");
        _ = roles.ProceedAsServiceEngineerCommand.ExecuteAsync();
        await host.WaitFor<PasswordEntryViewModel>();
    }

    [Fact]
    public async Task The_imprint_shows_the_app_version()
    {
        var host = BlueControlUnderTest.Start();

        await (await host.WaitFor<SelectRoleViewModel>()).NavigateToImprintCommand.ExecuteAsync();

        var imprint = await host.WaitFor<ImprintViewModel>();
        Assert.False(string.IsNullOrEmpty(imprint.Version));
        Assert.Equal("Imprint", imprint.Title);
    }

    [Fact]
    public async Task The_licences_list_the_packages_and_open_a_licence_text()
    {
        var host = BlueControlUnderTest.Start();
        await (await host.WaitFor<SelectRoleViewModel>()).NavigateToLicenseInfoCommand.ExecuteAsync();
        var licences = await host.WaitFor<PackageInfoListViewModel>();

        // Opens the first listed package; First throws if the list is empty, so at least one
        // package must be listed.
        await licences.ItemSelectedCommand.ExecuteAsync(licences.Packages.First());

        var licence = await host.WaitFor<PackageInfoViewModel>();
        Assert.False(string.IsNullOrEmpty(licence.LicenseText));
    }

    [Fact]
    public async Task The_scanner_menu_lists_the_supported_controls()
    {
        var host = BlueControlUnderTest.Start();
        await (await host.WaitFor<SelectRoleViewModel>()).ProceedAsOperatorCommand.ExecuteAsync();

        await (await host.WaitFor<ScanDataCodeAndConnectViewModel>()).NavigateToSupportedControlsCommand.ExecuteAsync();

        Assert.Contains("560", (await host.WaitFor<SupportedControlsViewModel>()).SupportedControlsText);
    }
}
