using Backend;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using MvvmCross;
using MvvmCross.IoC;
using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Core;
using Torvitec.BleApp.Core.Backup;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.ApiRequests;
using Torvitec.BleApp.Core.Models.AppLinks;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.ViewModels;
using Torvitec.BleApp.Core.WebApi;

namespace BleApp.Tests;

/// <summary>
/// Starts the backend stand-in (stubs/Backend) on a free loopback port and points the app (as
/// Android starts it) at that server by its backend setting.
/// </summary>
public sealed class BackendFixture : IAsyncLifetime
{
    public WebApplication Server { get; private set; }

    public BackendStore Store => Server.Services.GetRequiredService<BackendStore>();

    public async Task InitializeAsync()
    {
        Server = Backend.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
        await Server.StartAsync();
        var url = Server.Urls.First();
        Environment.SetEnvironmentVariable(ApplicationConfiguration.BackendUrlSetting, url);
        BleAppUnderTest.Resolve<IApplicationConfiguration>().BackendApiBaseUrl = new Uri(url);
    }

    public async Task DisposeAsync() => await Server.DisposeAsync();
}

[Collection("DependencyService")]
public class BackendTests : IClassFixture<BackendFixture>
{

    private readonly BackendFixture _backend;
    private readonly IUserAuthenticationService _authentication;

    public BackendTests(BackendFixture backend)
    {
        _backend = backend;
        _authentication = Mvx.IoCProvider.Resolve<IUserAuthenticationService>();
    }

    private async Task<string> RegisterAsync()
    {
        var email = $"user{Guid.NewGuid():N}@example.com";
        Assert.Equal(ApiResponseCode.RegistrationSucceeded, await _authentication.Register(email, "Secret#1"));
        return email;
    }

    private static LoginViewModel LoginPage(string email, string password)
    {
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
        Assert.Same(_backend.Store.Accounts[email], _backend.Store.AccountFor(await ((IUserAccesstokenProvider)_authentication).CurrentAccesstoken));
    }

    [Fact]
    public async Task Wrong_password_is_refused_on_the_login_page()
    {
        var email = $"user{Guid.NewGuid():N}@example.com";
        _backend.Store.Accounts[email] = new Account { Email = email, Password = "hash of another password" };
        string error = null;
        var page = LoginPage(email, "NotMine#1");
        page.ErrorOccurredInteraction.Requested += (_, e) => error = e.Value;

        await page.LoginCommand.ExecuteAsync();

        Assert.Equal(Strings.ErrorWrongLogin, error);
        Assert.Equal(ApiResponseCode.UsernameOrPasswordWrong, await _authentication.Login(email, "NotMine#1"));
    }

    [Fact]
    public async Task Backup_is_saved_at_the_backend_and_restored()
    {
        await LoginPage(await RegisterAsync(), "Secret#1").LoginCommand.ExecuteAsync();
        var backups = Mvx.IoCProvider.Resolve<IBackupService>();

        Assert.Equal(OperationResultState.Updated, (await backups.PerformBackup(force: true)).State);
        var remote = await backups.FetchRemoteBackupState();
        Assert.Equal(BackupState.Current, remote.State);
        Assert.Equal((await backups.GetLocalBackupState()).Id.ToString(), remote.DeviceId);

        Assert.Equal(OperationResultState.Updated, (await backups.PerformRestore(force: true)).State);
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
        page.Prepare(new AppLinkParameter(new AppLink(WellknownAppLinkKind.SharedKey, new KeyInvite(token, "Visitor", "Gate"))));
        return page;
    }

    [Fact]
    public async Task One_time_key_is_shared_without_contingent_and_imported_once()
    {
        var (appliance, key) = await OneTimeKeyOfMockApplianceAsync();
        var exchange = Mvx.IoCProvider.Resolve<IKeyExchangeService>();
        Assert.True(await Mvx.IoCProvider.Resolve<IKeyContingentService>().IsContingentAvailableToShareKeyAsync(key));

        var token = await exchange.CreateShareTokenForKeyAsync(appliance, key, "Visitor");
        var fetched = await exchange.FetchKeyForShareTokenAsync(token);
        var imported = await exchange.ImportKeyAsync(fetched.KeyChainExchangePayload);
        await exchange.InvalidateShareTokenAsync(token);

        Assert.Equal(key.Id, imported.Key.Id);
        var again = FetchPage(token);
        await again.Initialize();
        Assert.True(again.AlreadyFetched);
    }

    [Fact]
    public async Task Key_secured_by_a_second_factor_refuses_a_wrong_password()
    {
        var token = _backend.Store.Share("{}", "E-MAIL", "friend@example.com");
        var page = FetchPage(token);

        await page.Initialize();
        Assert.True(page.KeyPasswordProtected);
        page.Password = _backend.Store.SharedKeys[token].Password == "000000" ? "111111" : "000000";
        await page.FetchKeyAsyncCommand.ExecuteAsync();

        Assert.Equal(Strings.InvalidPasswordError, page.PasswordIncorrectMessage);
        Assert.False(_backend.Store.SharedKeys[token].Retrieved);
    }

    [Fact]
    public async Task Token_freed_by_the_receiver_shows_the_key_as_already_fetched()
    {
        var token = _backend.Store.Share("{}", null, null);
        await Mvx.IoCProvider.Resolve<IKeyExchangeService>().InvalidateShareTokenAsync(token);
        var page = FetchPage(token);

        await page.Initialize();

        Assert.True(page.AlreadyFetched);
    }
}
