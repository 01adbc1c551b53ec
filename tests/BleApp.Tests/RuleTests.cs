/*
 * These tests check two rules of the app: a time-restricted key whose range ends in the past is
 * refused, and an expired login is renewed with the stored credentials.
 */
using Torvitec.BleApp.Core;
using Torvitec.BleApp.Core.WebApi;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.ViewModels;

namespace BleApp.Tests;

[Collection("DependencyService")]
public class RuleTests
{
    [Fact]
    public async Task A_time_restricted_key_that_would_end_in_the_past_is_not_created()
    {
        var detail = await BleAppUnderTest.OpenApplianceDetail();
        await detail.TriggerAddNewUserKeyCommand.ExecuteAsync();
        var creation = await BleAppUnderTest.NextShown<CreateUserKeyViewModel>();
        creation.KeyNameEntry.Value = "Last week";
        creation.RestrictTimeSpan = true;
        // The range runs from eight days ago to yesterday, so both ends are in the past.
        creation.RestrictFromDate = DateOnly.FromDateTime(DateTime.Today.AddDays(-8));
        creation.RestrictToDate = DateOnly.FromDateTime(DateTime.Today.AddDays(-1));

        await creation.ShareLaterCommand.ExecuteAsync();

        Assert.Equal(Strings.KeyDaterestrictionInpast, creation.FailureMessage);
        // The refused key must not appear among the appliance's keys either.
        Assert.DoesNotContain(detail.Keys, k => k.Name == "Last week");
    }

    [Fact]
    public async Task An_expired_login_is_renewed_with_the_stored_credentials()
    {
        var authentication = BleAppUnderTest.Resolve<IUserAuthenticationService>();
        await authentication.Register("renewal@example.org", "Secret-123");
        Assert.Equal(ApiResponseCode.LoginSucceeded, await authentication.Login("renewal@example.org", "Secret-123"));
        // The token is kept so that the test can compare it after the wait.
        var token = await BleAppUnderTest.Resolve<IUserAccesstokenProvider>().CurrentAccesstoken;

        await Task.Delay(TimeSpan.FromSeconds(2.5));

        // The test expects the first token to have been replaced by the wait's end while the user
        // stays logged in.
        Assert.True(await authentication.IsLoggedIn());
        Assert.NotEqual(token, await BleAppUnderTest.Resolve<IUserAccesstokenProvider>().CurrentAccesstoken);
    }
}
