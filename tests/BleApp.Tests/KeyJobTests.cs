/*
 * Drives the BLE app's key pages as a user does, against the appliance for a fixed mock code. Each
 * test opens that appliance's key tab, starts a key creation from one of its commands, and then
 * finds the result by name in the tab's Keys list. The tests wait on that list instead of trusting
 * that a finished command has already updated it. Dialog answers go in as text lines through
 * BleAppUnderTest.Answering, and shown dialog text is gathered with Printed. The DependencyService
 * collection keeps these tests from running in parallel with other tests of that collection.
 */
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Android.Widget;
using Microsoft.Maui.ApplicationModel;
using MvvmCross.Navigation;
using MvvmCross.Presenters.Hints;
using SAL.BlueConnect.API.Keys;
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Codes;
using Torvitec.App.Core.Navigation;
using Torvitec.BleApp.Android;
using Torvitec.BleApp.Android.Activities;
using Torvitec.BleApp.Android.Views.ViewHolders;
using Torvitec.BleApp.Core;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.AppLinks;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.ViewModels;
using Torvitec.BleApp.Core.ViewModels.TabOverview;

namespace BleApp.Tests;

[Collection("DependencyService")]
public class KeyJobTests
{
    /// <summary>
    /// Triggers the user-key command on the tab, waits for the creation page it shows next and
    /// fills in the name. The caller then picks ShareLater or ShareNow, so nothing is saved here.
    /// </summary>
    private static async Task<CreateUserKeyViewModel> OpenUserKeyCreation(ApplianceDetailViewModel detail, string name)
    {
        await detail.TriggerAddNewUserKeyCommand.ExecuteAsync();
        var creation = await BleAppUnderTest.NextShown<CreateUserKeyViewModel>();
        creation.KeyNameEntry.Value = name;
        return creation;
    }

    /// <summary>
    /// The key tab of the weltario, whose settings tab reads no parameters of its own.
    /// </summary>
    private static async Task<ApplianceDetailViewModel> KeyTab()
    {
        // The appliance task is awaited first, so the tab is opened only once that task has
        // completed.
        await BleAppUnderTest.Appliance;
        return await BleAppUnderTest.OpenTab<ApplianceDetailViewModel>(await BleAppUnderTest.ApplianceOf(MockCodes.BestCaseHETS24BLE));
    }

    private static async Task<KeyItemViewModel> Listed(ApplianceDetailViewModel detail, string name)
    {
        // Read on the main thread, where the page reloads its keys.
        KeyItemViewModel key = null;
        // The match is assigned inside the condition so the item from the last check is returned.
        // SingleOrDefault throws when two listed keys share a name, so the name must be unique on
        // the appliance.
        await BleAppUnderTest.Until(() => (key = detail.Keys.SingleOrDefault(k => k.Name == name)) != null, $"the key page lists {name}");
        return key;
    }

    [Fact]
    public async Task An_unshared_user_key_is_created_and_removed_when_its_block_is_confirmed_on_its_row()
    {
        var detail = await KeyTab();
        var creation = await OpenUserKeyCreation(detail, "Neighbour");

        // Sharing later saves the key with no share step, so it is listed unshared and, as
        // asserted, can be blocked.
        await creation.ShareLaterCommand.ExecuteAsync();
        var key = await Listed(detail, "Neighbour");
        Assert.True(key.CanBlockKey);
        // The row is picked among the list's view holders by its bound view model, and its
        // drop-down button is what opens the row's menu below.
        var row = (await BleAppUnderTest.Rows(detail, Android.Resource.Id.List)).OfType<KeyViewHolder>().Single(r => r.ViewModel == key);
        var menu = row.ItemView.FindViewById<ImageButton>(Resource.Id.DropDownButton);

        // The block picked in the row's menu asks first; "no" keeps the key.
        await BlockAnswering("no\n");
        Assert.Contains(key, detail.Keys);
        await BlockAnswering("yes\n");

        // Only the yes answer leads here, and the wait allows for the list updating after the
        // block.
        await BleAppUnderTest.Until(() => detail.Keys.All(k => k.Name != "Neighbour"), "the key is gone");

        // The first answer line picks the block action from the row menu and the second answers
        // its question. The click is posted to the main looper because views are clicked on the UI
        // thread, and the wait ends once the block description appears among the printed dialogs.
        Task BlockAnswering(string answer) => BleAppUnderTest.Answering($"{Strings.KeyActionBlock}\n{answer}", () => BleAppUnderTest.Printed(async dialogs =>
        {
            new Handler(Looper.MainLooper).Post(() => menu.PerformClick());
            await BleAppUnderTest.Until(() => dialogs.ToString().Contains(Strings.KeyActionBlockDescription), "the block is asked");
        }));
    }

    [Fact]
    public async Task The_list_still_notices_bluetooth_switched_off_after_a_key_invite_was_cancelled()
    {
        var appliance = await BleAppUnderTest.Appliance;
        // The key and its share token are made through the services rather than the pages, as a
        // one-time key valid for one day.
        var key = await BleAppUnderTest.Resolve<IKeyChainService>().CreateNewUserKeyAsync(appliance, (KeyName)"Courier", DateTime.Now, DateTime.Now.AddDays(1), oneTimeKey: true);
        var token = await BleAppUnderTest.Resolve<IKeyExchangeService>().CreateShareTokenForKeyAsync(appliance, key, "Courier");
        // Popping to root and waiting for full Bluetooth availability puts the list on top in a
        // known state before the invite opens.
        await BleAppUnderTest.Resolve<IMvxNavigationService>().ChangePresentation(new MvxPopToRootPresentationHint());
        var availability = BleAppUnderTest.ApplianceList.BleAvailability;
        await BleAppUnderTest.Until(() => Platform.CurrentActivity is ApplianceListActivity && availability.IsFullyAvailable, "the list is on top");

        // The invite link opens the key invite, which the user closes.
        await BleAppUnderTest.Resolve<IMvxExtendedNavigationService>().Navigate<KeyFetchViewModel, AppLinkParameter>(new AppLinkParameter(new AppLink(WellknownAppLinkKind.SharedKey, new KeyInvite(token, "Courier", "Gate"))));
        // Cancelling the invite is the step under test: afterwards the list must still react to
        // Bluetooth changes.
        await (await BleAppUnderTest.NextShown<KeyInviteViewModel>()).CancelCommand.ExecuteAsync();
        await BleAppUnderTest.Until(() => Platform.CurrentActivity is ApplianceListActivity, "the list is on top again");

        // Bluetooth is switched off on the real adapter. The finally block switches it back even
        // when the wait fails, and the last wait makes sure the list sees it on again, so later
        // tests start with a working adapter.
        var adapter = ((BluetoothManager)Application.Context.GetSystemService(Context.BluetoothService)).Adapter;
        adapter.Disable();
        try
        {
            await BleAppUnderTest.Until(() => !availability.IsFullyAvailable, "the list notices");
        }
        finally
        {
            adapter.Enable();
        }
        await BleAppUnderTest.Until(() => availability.IsFullyAvailable, "and notices it back on");
    }

    [Fact]
    public async Task An_admin_key_is_created()
    {
        var detail = await KeyTab();
        await detail.TriggerAddNewAdminKeyCommand.ExecuteAsync();
        var creation = await BleAppUnderTest.NextShown<CreateAdminKeyViewModel>();
        creation.KeyNameEntry.Value = "Partner";

        await creation.ShareLaterCommand.ExecuteAsync();

        // A key made from the admin command is listed with the root access key type.
        Assert.Equal(KeyType.ROOT_ACCESS_KEY, (await Listed(detail, "Partner")).KeyType);
    }

    [Fact]
    public async Task The_admin_key_page_closes_on_its_close_button()
    {
        var detail = await KeyTab();
        await detail.TriggerAddNewAdminKeyCommand.ExecuteAsync();
        var creation = await BleAppUnderTest.NextShown<CreateAdminKeyViewModel>();
        Android.App.Activity page = null;
        // The top activity must be an MvvmCross view bound to this creation view model, so a page
        // still showing from earlier does not count.
        await BleAppUnderTest.Until(() => ((page = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity) as MvvmCross.Views.IMvxView)?.ViewModel == creation, "the page shows");

        // The close button is clicked on the main thread, as a tap would be.
        new Handler(Looper.MainLooper).Post(() => page.FindViewById<ImageButton>(Resource.Id.CloseButton).PerformClick());

        // IsFinishing turns true once the activity has been asked to finish, before it is
        // destroyed.
        await BleAppUnderTest.Until(() => page.IsFinishing, "the page closes");
    }

    [Fact]
    public async Task A_one_time_key_shared_at_creation_is_blocked_on_the_operator()
    {
        var detail = await KeyTab();
        await detail.TriggerAddNewOneTimeKeyCommand.ExecuteAsync();
        var creation = await BleAppUnderTest.NextShown<CreateUserKeyViewModel>();
        creation.KeyNameEntry.Value = "Plumber";

        // Sharing now leads to the share page, and the key counts as shared only after its
        // ShareKey command has run.
        await creation.ShareNowCommand.ExecuteAsync();
        await (await BleAppUnderTest.NextShown<KeyShareViewModel>()).ShareKey.ExecuteAsync();
        await BleAppUnderTest.Until(() => detail.Keys.Any(k => k.Name == "Plumber" && k.KeyIsAlreadeyShared), "the key page lists the shared key");
        var key = detail.Keys.Single(k => k.Name == "Plumber");
        Assert.Equal(KeyType.ONE_TIME_KEY, key.KeyType);

        // The block command is run on the item itself, with no dialog answer supplied.
        await key.BlockKeyCommand.ExecuteAsync();

        await BleAppUnderTest.Until(() => detail.Keys.All(k => k.Name != "Plumber"), "the blocked key is gone");
    }

    [Fact]
    public async Task A_key_renamed_by_the_user_keeps_its_new_name()
    {
        var detail = await KeyTab();
        await (await OpenUserKeyCreation(detail, "Cleaner")).ShareLaterCommand.ExecuteAsync();
        var key = await Listed(detail, "Cleaner");

        // The rename prompt takes its new name from the answer line, and the wait is on the item
        // itself.
        await BleAppUnderTest.Answering("Window cleaner\n", async () =>
        {
            key.TriggerRenameKeyCommand.Execute(null);
            await BleAppUnderTest.Until(() => key.Name == "Window cleaner", "the key takes the name");
        });

        // A freshly opened key tab must list the new name too, which shows the rename was kept
        // beyond the item in memory.
        await Listed(await KeyTab(), "Window cleaner");
    }

    [Fact]
    public async Task Sharing_a_key_is_refused_without_key_contingent()
    {
        var detail = await KeyTab();
        var creation = await OpenUserKeyCreation(detail, "Courier");
        // Printed collects the dialog text shown while the share command runs.
        var dialogs = await BleAppUnderTest.Printed(_ => creation.ShareNowCommand.ExecuteAsync());

        Assert.Contains(Torvitec.BleApp.Core.Strings.KeycontingentInsufficient, dialogs);
        // The refusal arrives as a dialog, while the page's own failure message stays empty.
        Assert.Null(creation.FailureMessage);
    }
}
