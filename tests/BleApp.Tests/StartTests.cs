using Android.App;
using Android.Runtime;
using Torvitec.BleApp.Android;
using Torvitec.BleApp.Android.Activities;
using Torvitec.BleApp.Core.ViewModels;

namespace BleApp.Tests;

/// <summary>
/// The app's setup registers the HAL in the static DependencyService, shared with the tests of
/// that collection.
/// </summary>
[Collection("DependencyService")]
public class StartTests
{
    [Fact]
    public void App_starts_as_android_starts_it_and_shows_the_appliance_list()
    {
        var instrumentation = new Instrumentation();
        instrumentation.CallApplicationOnCreate(new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer));

        var launcher = new ApplianceListActivity();
        instrumentation.CallActivityOnCreate(launcher, null);

        Assert.IsType<ApplianceListViewModel>(launcher.ViewModel);
    }
}
