/*
 * Tests that run the backend calls through the app's services and pages, with the app started once
 * and shared by the run. Accounts are registered straight through the authentication service, and
 * login pages are built from the IoC container with no navigation. The backup test reads
 * diagnostics, logs in, then saves, compares and restores the backup. The key tests share a
 * one-time key and import it once, and they fetch a token put straight into the backend's store.
 * Each appliance is added once per mock code by BleAppUnderTest, so these tests share the
 * appliances and their keys with other tests.
 */
using MvvmCross;
using MvvmCross.IoC;
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Codes;
using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Core;
using Torvitec.BleApp.Core.Backup;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.ApiRequests;
using Torvitec.BleApp.Core.Models.AppLinks;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.ViewModels;
using Torvitec.BleApp.Core.ViewModels.TabOverview;
using Torvitec.BleApp.Core.WebApi;

namespace BleApp.Tests;

[Collection("DependencyService")]
public class BackendTests
{
    /// <summary>
    /// Resolving through BleAppUnderTest starts the app first, and xUnit builds a new instance of
    /// this class for each test.
    /// </summary>
    private readonly IUserAuthenticationService _authentication = BleAppUnderTest.Resolve<IUserAuthenticationService>();

    private async Task<string> RegisterAsync()
    {
        var email = $"user{Guid.NewGuid():N}@example.com";
        // Every call registers a new account under a GUID-based address and fails the test unless
        // the backend reports success.
        Assert.Equal(ApiResponseCode.RegistrationSucceeded, await _authentication.Register(email, "Secret#1"));
        return email;
    }

    private static LoginViewModel LoginPage(string email, string password)
    {
        // Built by the container with its dependencies, the page is never navigated to, so it
        // never enters the queue that NextShown reads.
        var page = Mvx.IoCProvider.IoCConstruct<LoginViewModel>();
        page.EmailEntry.Value = email;
        page.PasswordEntry.Value = password;
        return page;
    }

    [Fact]
    public async Task Registered_account_logs_in_on_the_login_page()
    {
        var email = await RegisterAsync();

        await LoginPage(email, "Secret#1").LoginCommand.ExecuteAsync();

        Assert.True(await _authentication.IsLoggedIn());
        Assert.Equal(email, await _authentication.LoginName());
    }

    [Fact]
    public async Task Wrong_password_is_refused_on_the_login_page()
    {
        var email = await RegisterAsync();
        string error = null;
        var page = LoginPage(email, "NotMine#1");
        page.ErrorOccurredInteraction.Requested += (_, e) => error = e.Value;

        await page.LoginCommand.ExecuteAsync();

        Assert.Equal(Strings.ErrorWrongLogin, error);
        // Calling the service directly shows which response code the page turned into
        // ErrorWrongLogin.
        Assert.Equal(ApiResponseCode.UsernameOrPasswordWrong, await _authentication.Login(email, "NotMine#1"));
    }

    [Fact]
    public async Task Backup_is_saved_at_the_backend_and_restored()
    {
        // A different mock code from the default appliance gives this test its own appliance,
        // added once for the run.
        var appliance = await BleAppUnderTest.ApplianceOf(MockCodes.BestCaseRollMatic2);
        var diagnostics = await BleAppUnderTest.OpenTab<BasicDiagnosticsDataViewModel>(appliance);
        // The diagnostics are read before the backup, so the restored configuration can be checked
        // for their errors.
        diagnostics.TriggerRefreshDiagnosticsDataCommand.Execute(null);
        await BleAppUnderTest.Until(() => !diagnostics.Busy, "the diagnostics are read");
        // The backup runs only after a freshly registered account has logged in.
        await LoginPage(await RegisterAsync(), "Secret#1").LoginCommand.ExecuteAsync();
        var backups = Mvx.IoCProvider.Resolve<IBackupService>();

        Assert.Equal(OperationResultState.Updated, (await backups.PerformBackup(force: true)).State);
        var remote = await backups.FetchRemoteBackupState();
        Assert.Equal(BackupState.Current, remote.State);
        // The remote state must name this installation by the local backup's Id, compared as a
        // string.
        Assert.Equal((await backups.GetLocalBackupState()).Id.ToString(), remote.DeviceId);

        Assert.Equal(OperationResultState.Updated, (await backups.PerformRestore(force: true)).State);
        // After the forced restore, the appliance's stored diagnostics must still list errors.
        Assert.NotEmpty(BleAppUnderTest.Resolve<IAppliancesService>().KnownDevices.Single(a => a.DeviceId == appliance.DeviceId).UserConfiguration.DiagnosticsDataSetModel.Errors);
    }

    private static async Task<(IAppliance Appliance, SAL.BlueConnect.API.Keys.AuthenticationKey Key)> OneTimeKeyOfMockApplianceAsync()
    {
        var appliance = await BleAppUnderTest.Appliance;
        var key = await Mvx.IoCProvider.Resolve<IKeyChainService>()
            .CreateNewUserKeyAsync(appliance, (KeyName)"Visitor", DateTime.Now, DateTime.Now.AddDays(1), oneTimeKey: true);
        return (appliance, key);
    }

    private static KeyFetchViewModel FetchPage(string token)
    {
        var page = Mvx.IoCProvider.IoCConstruct<KeyFetchViewModel>();
        // The page is prepared the way a shared-key app link opens it: with the token and the two
        // names.
        page.Prepare(new AppLinkParameter(new AppLink(WellknownAppLinkKind.SharedKey, new KeyInvite(token, "Visitor", "Gate"))));
        return page;
    }

    [Fact]
    public async Task One_time_key_is_shared_without_contingent_and_imported_once()
    {
        var (appliance, key) = await OneTimeKeyOfMockApplianceAsync();
        var exchange = Mvx.IoCProvider.Resolve<IKeyExchangeService>();
        // A one-time key must be shareable even with no contingent left for regular keys.
        Assert.True(await Mvx.IoCProvider.Resolve<IKeyContingentService>().IsContingentAvailableToShareKeyAsync(key));

        var token = await exchange.CreateShareTokenForKeyAsync(appliance, key, "Visitor");
        var fetched = await exchange.FetchKeyForShareTokenAsync(token);
        var imported = await exchange.ImportKeyAsync(fetched.KeyChainExchangePayload);
        // Once the token is invalidated after the import, a new fetch page must report it as
        // already fetched.
        await exchange.InvalidateShareTokenAsync(token);

        Assert.Equal(key.Id, imported.Key.Id);
        var again = FetchPage(token);
        await again.Initialize();
        Assert.True(again.AlreadyFetched);
    }

    [Fact]
    public async Task Key_secured_by_a_second_factor_refuses_a_wrong_password()
    {
        // The token is put straight into the backend's store, so no appliance or key of the app is
        // involved.
        var token = BleAppUnderTest.Backend.Share("{}", "E-MAIL", "friend@example.com");
        var page = FetchPage(token);

        await page.Initialize();
        Assert.True(page.KeyPasswordProtected);
        page.Password = "wrong";
        await page.FetchKeyAsyncCommand.ExecuteAsync();

        Assert.Equal(Strings.InvalidPasswordError, page.PasswordIncorrectMessage);
        // A wrong password must leave the shared key not retrieved.
        Assert.False(BleAppUnderTest.Backend.SharedKeys[token].Retrieved);
    }
}
