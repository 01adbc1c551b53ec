using MvvmCross.DroidX.RecyclerView;
using Torvitec.BleApp.Android;
using Torvitec.BleApp.Android.Activities;
using Torvitec.BleApp.Android.Views.ViewHolders;
using Torvitec.BleApp.Core.ViewModels;

namespace BleApp.Tests;

[Collection("DependencyService")]
public class StartTests
{
    [Fact]
    public async Task App_starts_as_android_starts_it_and_shows_the_appliance_list_then_the_permissions_disclosure()
    {
        Assert.IsType<ApplianceListViewModel>(BleAppUnderTest.ApplianceList);
        // Nothing else is called: the process lifecycle tells the list that the app came to the front.
        await BleAppUnderTest.Until(() => BleAppUnderTest.FirstStartDisclosure is ProminentPermissionsDisclosureActivity, "the permissions disclosure shows");
        // One bubble for each permission it asks for.
        var bubbles = await BleAppUnderTest.Rows(BleAppUnderTest.FirstStartDisclosure.FindViewById<MvxRecyclerView>(Resource.Id.bubblesRecyclerView));
        Assert.All(bubbles, row => Assert.IsType<BubbleViewHolder>(row));
    }
}
