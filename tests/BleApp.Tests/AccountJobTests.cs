/*
 * Tests that drive the account pages through their view models in the running app, as a user
 * would. A registration fills the sign-up page after picking a region from a searchable list,
 * whose row is tapped on the main thread. Then each test opens the page under test and waits until
 * it shows the expected values. Expected numbers come from the phone number library's national
 * format, so the tests never hard-code formatting. Each registration uses a GUID-based address, so
 * runs never collide with accounts already stored at the backend.
 */
using Android.OS;
using MvvmCross.Commands;
using MvvmCross.DroidX.RecyclerView;
using PhoneNumbers;
using Torvitec.App.Core.ViewModels.SimpleImageTextline;
using Torvitec.BleApp.Android;
using Torvitec.BleApp.Core;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.ViewModels;

namespace BleApp.Tests;

/// <summary>
/// xUnit runs no two classes of this collection at once, so these tests never overlap on the one
/// app that BleAppUnderTest starts lazily.
/// </summary>
[Collection("DependencyService")]
public class AccountJobTests
{
    /// <summary>
    /// Opens the region list of a phone number page, searches it for a name and taps the row of the
    /// calling code, which the page then takes.
    /// </summary>
    private static async Task PickRegion(IMvxAsyncCommand showRegions, Func<string> regionCode, string name, int callingCode)
    {
        // NextShown drops queued view models of other types, so the region list must be the next
        // page of its type shown after this command.
        await showRegions.ExecuteAsync();
        var regions = await BleAppUnderTest.NextShown<SimpleImageTextlineOverviewViewModel>();
        regions.SearchQuery = name;
        // Single throws unless exactly one search hit ends in the calling code: "austr" finds
        // Australia and Austria, and "(43)" keeps only Austria.
        var cell = regions.SearchedSimpleImageTextLineCells.Single(c => c.Textline.EndsWith($"({callingCode})"));
        // Each region row must carry its flag image.
        Assert.NotEmpty(cell.Image);
        // Rows waits until the list shows every item, then picks the view holder bound to the
        // chosen cell.
        var row = (await BleAppUnderTest.Rows(regions, Resource.Id.simple_image_textline_recycler_view)).Single(r => ((IMvxRecyclerViewHolder)r).DataContext == cell);
        // Android views may only be touched on the main thread, so the click is posted there
        // rather than run on the test's thread.
        new Handler(Looper.MainLooper).Post(() => row.ItemView.PerformClick());
        // For 351 the page must end up showing "+351"; Until polls for about ten seconds before
        // failing.
        await BleAppUnderTest.Until(() => regionCode() == $"+{callingCode}", "the page takes the region's calling code");
    }

    private static async Task<AccountViewModel> OpenAccount()
    {
        BleAppUnderTest.ApplianceList.NavigateToAccountCommand.Execute(null);
        return await BleAppUnderTest.NextShown<AccountViewModel>();
    }

    /// <summary>
    /// Parsing with no default region works because each number passed starts with "+".
    /// </summary>
    private static string National(string number) => PhoneNumberUtil.GetInstance().Format(PhoneNumberUtil.GetInstance().Parse(number, null), PhoneNumberFormat.NATIONAL);

    private static async Task<string> Register(string mobileNumber)
    {
        BleAppUnderTest.ApplianceList.NavigateToRegisterCommand.Execute(null);
        var page = await BleAppUnderTest.NextShown<RegistrationViewModel>();
        // The region is picked before the number is typed, so the number is read under +351.
        await PickRegion(page.ShowMobileNumberPhoneRegionsCommand, () => page.MobilePhoneNumberRegionCode, "portugal", 351);
        var email = $"user{Guid.NewGuid():N}@example.com";
        page.EmailEntry.Value = page.RepeatedEmail = email;
        page.PasswordEntry.Value = page.RepeatedPassword = "Secret#1";
        page.MobileNumberEntry.Value = mobileNumber;
        page.AcceptedPrivacyAgreement = true;
        string message = null;
        // The handler is attached before sign-up, because the page raises the message while the
        // command runs; if it never does, message stays null and the assertion fails.
        page.AuthenticationCallFinishedInteraction.Requested += (_, e) => message = e.Value;

        await page.SignUpCommand.ExecuteAsync();

        Assert.Equal(Strings.RegistrationSuccess, message);
        return email;
    }

    [Fact]
    public async Task A_user_registers_with_a_mobile_number_of_the_region_picked_by_its_flag()
    {
        // "912345678" under +351 must appear on the account page as National("+351912345678").
        var email = await Register("912345678");

        var account = await OpenAccount();
        await BleAppUnderTest.Until(() => account.UserEmail == email && account.MobileNumber == National("+351912345678"), "the account shows the number");
    }

    [Fact]
    public async Task The_mobile_number_is_changed_to_one_of_another_region()
    {
        await Register("912345678");
        var account = await OpenAccount();
        // Cast so that the command's execution can be awaited.
        await ((IMvxAsyncCommand)account.OpenChangeMobileNumberCommand).ExecuteAsync();
        var page = await BleAppUnderTest.NextShown<ChangeMobileNumberViewModel>();
        // Named in the phone's language: "austr" finds Australia and Austria.
        await PickRegion(page.ShowMobileNumberPhoneRegionsCommand, () => page.MobilePhoneNumberRegionCode, "austr", 43);
        page.MobileNumberEntry.Value = "6641234567";

        await page.ChangeMobileNumberCommand.ExecuteAsync();

        // No error on the page means the number was accepted.
        Assert.Null(page.MobileNumberError);
        // A fresh account page is opened, so the one opened before the change is not the one
        // checked.
        var reopened = await OpenAccount();
        await BleAppUnderTest.Until(() => reopened.MobileNumber == National("+436641234567"), "the account shows the new number");
    }

    [Fact]
    public async Task Resetting_the_password_of_an_unknown_address_says_so()
    {
        BleAppUnderTest.ApplianceList.NavigateToLoginCommand.Execute(null);
        var login = await BleAppUnderTest.NextShown<LoginViewModel>();
        await login.OpenResetPasswordCommand.ExecuteAsync();
        var reset = await BleAppUnderTest.NextShown<ResetPasswordViewModel>();
        // A new GUID-based address has no registered account.
        reset.EmailEntry.Value = $"nobody{Guid.NewGuid():N}@example.com";
        string message = null;
        reset.ResetFinishedInteraction.Requested += (_, e) => message = e.Value;

        await reset.ResetPasswordCommand.ExecuteAsync();

        Assert.Equal(Strings.ErrorResetPasswordWrongEmail, message);
    }
}
