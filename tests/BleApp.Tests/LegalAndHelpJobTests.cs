/*
 * These tests open the help page and the legal pages from the appliance list and check the texts
 * they show. They also check that approving the privacy policy on its page is stored, and that the
 * licence list leads to a package's licence text. Each test starts from
 * BleAppUnderTest.ApplianceList and then waits with NextShown for the page that a command opens.
 */
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Services.Common;
using Torvitec.BleApp.Core.ViewModels;
using Torvitec.BleApp.Core.ViewModels.LegalNotice;

namespace BleApp.Tests;

[Collection("DependencyService")]
public class LegalAndHelpJobTests
{
    /// <summary>
    /// Runs the list's legal command and returns the next LegalInfoViewModel shown, so each legal
    /// test starts from the same page.
    /// </summary>
    private static async Task<LegalInfoViewModel> OpenLegalInfo()
    {
        BleAppUnderTest.ApplianceList.NavigateToLegalInfoCommand.Execute(null);
        return await BleAppUnderTest.NextShown<LegalInfoViewModel>();
    }

    [Fact]
    public async Task The_help_page_shows_the_questions_with_their_style_and_script()
    {
        BleAppUnderTest.ApplianceList.NavigateToFaqCommand.Execute(null);
        var help = await BleAppUnderTest.NextShown<FaqListViewModel>();

        // The three checks need the page's title, an inline style block and a script to be present
        // in the one HTML string.
        Assert.Contains("<h1>Frequently asked questions</h1>", help.HtmlString);
        Assert.Contains("<style>body", help.HtmlString);
        Assert.Contains("<script>", help.HtmlString);
    }

    [Fact]
    public async Task Approving_the_privacy_policy_on_its_page_is_kept()
    {
        var legal = await OpenLegalInfo();
        var approvals = BleAppUnderTest.Resolve<IPrivacyPolicyApprovalService>();
        // The test sets false and then true, so at least one pass changes the stored value,
        // whatever it was when the test started.
        foreach (var approve in new[] { false, true })
        {
            await legal.NavigateToPrivacyAgreementCommand.ExecuteAsync();
            var page = await BleAppUnderTest.NextShown<PrivacyPolicyApprovalViewModel>();
            var stored = await approvals.IsPrivacyPolicyApproved();
            // The test waits for both the text and the stored approval before it touches the
            // switch, so it doesn't race the page's own loading of that value.
            await BleAppUnderTest.Until(() => page.PrivacyPolicyText != null && page.ApprovePrivacyPolicy == stored, "the page shows the policy and its approval");
            Assert.Contains("<h1>Privacy policy</h1>", page.PrivacyPolicyText);

            await Task.Delay(500); // the user reads the page, which meanwhile stores the approval it shows
            page.ApprovePrivacyPolicy = approve;

            // The stored value is read with .Result inside the polling lambda until it matches the
            // value just set.
            await BleAppUnderTest.Until(() => approvals.IsPrivacyPolicyApproved().Result == approve, "the approval is stored");
        }
    }

    [Fact]
    public async Task The_legal_pages_show_the_imprint_terms_and_privacy_texts()
    {
        var legal = await OpenLegalInfo();
        // All three pages are opened from the same legal view model, one after another, and each
        // is taken as it is shown.
        await legal.NavigateToImprintCommand.ExecuteAsync();
        var imprint = await BleAppUnderTest.NextShown<ImprintViewModel>();
        await legal.NavigateToTermsOfUseCommand.ExecuteAsync();
        var terms = await BleAppUnderTest.NextShown<TermsOfUseViewModel>();
        await legal.NavigateToPrivacyCommand.ExecuteAsync();
        var privacy = await BleAppUnderTest.NextShown<PrivacyViewModel>();

        Assert.Contains("This app is published by", imprint.ImprintText);
        Assert.Contains("Operate only gates you are entitled to operate", terms.Text);
        Assert.Contains("The app stores your appliances", privacy.Text);
    }

    [Fact]
    public async Task The_licence_page_lists_the_packages_and_shows_each_licence_text()
    {
        var legal = await OpenLegalInfo();
        await legal.NavigateToLicenseInfoCommand.ExecuteAsync();
        var licences = await BleAppUnderTest.NextShown<PackageInfoListViewModel>();
        await BleAppUnderTest.Until(() => licences.Packages.Count > 0, "the packages are listed");
        Assert.All(licences.Packages, package => Assert.Contains("copyright", package.LicenseText, StringComparison.OrdinalIgnoreCase));

        // Single fails if there is no entry titled Newtonsoft.Json or more than one.
        await licences.ItemSelectedCommand.ExecuteAsync(licences.Packages.Single(p => p.Title == "Newtonsoft.Json"));

        var detail = await BleAppUnderTest.NextShown<PackageInfoViewModel>();
        Assert.StartsWith("The MIT License", detail.LicenseText);
    }
}
