/*
 * This test adds a store purchase that the backend rejects and checks that it grants no key
 * contingent. After the fake purchase is added, the launcher activity is created so that the app
 * checks the store's purchases. The test then opens the key contingent page and the purchase
 * validation list, and retries validation on that purchase. Last, sharing a new user key must
 * report that the contingent is insufficient.
 */
using Android.App;
using Plugin.InAppBilling;
using Torvitec.BleApp.Android;
using Torvitec.BleApp.Android.Activities;
using Torvitec.BleApp.Android.Views.ViewHolders;
using Torvitec.BleApp.Core;
using Torvitec.BleApp.Core.ViewModels;

namespace BleApp.Tests;

[Collection("DependencyService")]
public class PurchaseJobTests
{
    [Fact]
    public async Task A_purchase_the_backend_finds_not_valid_adds_no_key_contingent()
    {
        // Reads the appliance list before the purchase is added; the value itself is thrown away.
        _ = BleAppUnderTest.ApplianceList;
        // A new Guid gives each run its own purchase id, which the test later uses to find the
        // purchase in the validation list.
        var id = $"GPA.{Guid.NewGuid():N}";
        ((InAppBillingImplementation)CrossInAppBilling.Current).AddPurchase(
            new InAppBillingPurchase { Id = id, ProductId = "keycontingent_5", PurchaseToken = id, State = PurchaseState.Purchased, TransactionDateUtc = DateTime.UtcNow },
            $"{{\"productId\":\"keycontingent_5\",\"purchaseToken\":\"{id}\",\"developerPayload\":\"\"}}", "signature");
        // The app opened again from the launcher: its list checks the store's purchases.
        var launcher = new ApplianceListActivity();
        // The activity's OnCreate is called directly and the activity is finished at once, because
        // only the purchase check it starts is needed.
        new Instrumentation().CallActivityOnCreate(launcher, null);
        launcher.Finish();

        BleAppUnderTest.ApplianceList.NavigateToKeyContingentCommand.Execute(null);
        var contingent = await BleAppUnderTest.NextShown<KeyContingentViewModel>();
        await BleAppUnderTest.Until(() => contingent.HasNoProducts, "the page shows the store offers nothing");
        // With no products offered, the list must show exactly one row, and that row is a
        // KeyContingentViewHolder.
        Assert.IsType<KeyContingentViewHolder>(Assert.Single(await BleAppUnderTest.Rows(contingent, Android.Resource.Id.List)));
        await contingent.ShowKeyProductValidationAsync();
        var purchases = await BleAppUnderTest.NextShown<PurchaseItemListViewModel>();
        await BleAppUnderTest.Until(() => purchases.PurchaseItems?.Any(p => p.ProductIdText == id) == true, "the purchase is listed");
        var purchase = purchases.PurchaseItems.Single(p => p.ProductIdText == id);
        Assert.All(await BleAppUnderTest.Rows(purchases, Resource.Id.recycler_view), row => Assert.IsType<KeyProductValidationViewHolder>(row));
        // The retry command is cast to the async command interface so that the test can await the
        // whole validation.
        await ((MvvmCross.Commands.IMvxAsyncCommand)purchase.TriggerRetryValidatingInAppPurchase).ExecuteAsync();

        // After the retry the row shows the name of PurchaseState.Invalid, so the purchase added
        // nothing.
        Assert.Equal(nameof(PurchaseState.Invalid), purchase.ValidationStateText);
        var detail = await BleAppUnderTest.OpenApplianceDetail();
        await detail.TriggerAddNewUserKeyCommand.ExecuteAsync();
        var creation = await BleAppUnderTest.NextShown<CreateUserKeyViewModel>();
        creation.KeyNameEntry.Value = "Gardener";
        // Sharing a key now needs contingent; the texts collected while the command runs must
        // include the insufficient-contingent message.
        var dialogs = await BleAppUnderTest.Printed(_ => creation.ShareNowCommand.ExecuteAsync());
        Assert.Contains(Strings.KeycontingentInsufficient, dialogs);
    }
}
