using Android.Widget;
using MvvmCross.DroidX.RecyclerView;
using Torvitec.BleApp.Android;
using Torvitec.BleApp.Android.Activities;
using Torvitec.BleApp.Android.Views.ViewHolders;
using Torvitec.BleApp.Core;
using Torvitec.BleApp.Core.Services.Common;
using Torvitec.BleApp.Core.ViewModels;

namespace BleApp.Tests;

[Collection("DependencyService")]
public class StartTests
{
    [Fact]
    public async Task App_starts_as_android_starts_it_and_shows_the_appliance_list_then_the_permissions_disclosure_then_the_release_notes()
    {
        Assert.IsType<ApplianceListViewModel>(BleAppUnderTest.ApplianceList);
        // Nothing else is called: the process lifecycle tells the list that the app came to the front.
        await BleAppUnderTest.Until(() => BleAppUnderTest.FirstStartDisclosure is ProminentPermissionsDisclosureActivity, "the permissions disclosure shows");
        // One bubble for each permission it asks for.
        var bubbles = await BleAppUnderTest.Rows(BleAppUnderTest.FirstStartDisclosure.FindViewById<MvxRecyclerView>(Resource.Id.bubblesRecyclerView));
        Assert.All(bubbles, row => Assert.IsType<BubbleViewHolder>(row));
        // Then this version's release notes, as shipped; confirming them stores the version.
        var notes = Assert.IsType<CustomAlertActivity>(BleAppUnderTest.FirstStartNotes);
        Assert.Equal(Strings.VersioninfoTitle, notes.FindViewById<TextView>(Resource.Id.dialog_title).Text);
        Assert.Equal("Version 1.0.0: the first release.", ((CustomAlertViewModel)notes.ViewModel).Message);
        var versions = BleAppUnderTest.Resolve<IVersionInfoService>();
        await BleAppUnderTest.Until(() => !versions.ShouldShowVersionInfo().Result, "confirming the notes stores the version");
    }
}
