/*
 * An end-to-end test of in-app messages, whose steps must run in this order. The start page counts
 * two unread messages, the list page shows both titles in rows of the message view holder, and
 * opening one marks it as read. Returning to the root then brings the counter down to one. Last,
 * an app link built like a push notification's opens the other message by its title and content
 * hash.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Android.App;
using Android.Content;
using MvvmCross.Navigation;
using Torvitec.App.Core.ViewModels.InAppMessage;
using Torvitec.BleApp.Android;
using Torvitec.BleApp.Android.Activities;
using Torvitec.BleApp.Android.Views.ViewHolders;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Presenters.Hints;

namespace BleApp.Tests;

/// <summary>
/// The backend serves the messages of InAppMessages.json: two in English for the app, one in German.
/// </summary>
[Collection("DependencyService")]
public class InAppMessageJobTests
{
    /// <summary>
    /// The titles must match those served from InAppMessages.json.
    /// </summary>
    private const string Firmware = "New firmware for your drive";
    private const string Maintenance = "Key sharing paused on 15 March";

    [Fact]
    public async Task The_english_messages_are_listed_counted_opened_and_linked()
    {
        var start = BleAppUnderTest.ApplianceList;
        await BleAppUnderTest.Until(() => start.NewInAppMessageCounter == 2, "the counter shows the two unread messages");
        start.NavigateToInAppMessagesCommand.Execute(null);
        var list = await BleAppUnderTest.NextShown<InAppMessageListViewModel>();
        await BleAppUnderTest.Until(() => list.InAppMessages.Count == 2, "the list shows two messages");
        // Order() sorts by the default string comparer, so "Key…" comes before "New…", which puts
        // Maintenance first.
        Assert.Equal(new[] { Maintenance, Firmware }, list.InAppMessages.Select(m => m.Title).Order());
        Assert.All(await BleAppUnderTest.Rows(list, Resource.Id.inapp_message_recycler_view), row => Assert.IsType<InAppMessageItemViewHolder>(row));

        var firmware = list.InAppMessages.Single(m => m.Title == Firmware);
        firmware.ShowItemDetailsCommand.Execute(null);
        var detail = await BleAppUnderTest.NextShown<InAppMessageDetailViewModel>();
        Assert.StartsWith("Firmware 2.4 makes the soft stop", detail.Text);
        Assert.True(firmware.IsRead);
        // Back on the appliance list, the pages above it closed (as an app link does).
        await BleAppUnderTest.Resolve<IMvxNavigationService>().ChangePresentation(new PopToRootOrClearStackPresentationHint());
        // The counter drops from 2 to 1 because only the firmware message has been opened.
        await BleAppUnderTest.Until(() => start.NewInAppMessageCounter == 1, "the counter goes down");

        // A push notification's link names the message by its title and its content's MD5 hash.
        var content = "Shared keys can't be sent or received on 15 March from 02:00 to 04:00 (CET) while the servers are serviced.";
        // The hash is taken over the content's ASCII bytes and written as lowercase hex; the
        // anonymous type keeps the property names Title and ContentHash in the JSON.
        var push = JsonSerializer.Serialize(new { Title = Maintenance, ContentHash = Convert.ToHexStringLower(MD5.HashData(Encoding.ASCII.GetBytes(content))) });
        // Escaping keeps the JSON's quotes and braces intact as a single query value.
        var link = new Uri(BleAppUnderTest.Resolve<IApplicationConfiguration>().AppLinkBaseUri, "inappmessage?Push=" + Uri.EscapeDataString(push));
        // The link page is created as Android creates it for a VIEW intent.
        new Instrumentation().CallActivityOnCreate(new OpenAppLinkActivity { Intent = new Intent(Intent.ActionView) { Data = Android.Net.Uri.Parse(link.AbsoluteUri) } }, null);
        // Only a matching hash can lead to the detail page showing the full text.
        Assert.Equal(content, (await BleAppUnderTest.NextShown<InAppMessageDetailViewModel>()).Text);
    }
}
