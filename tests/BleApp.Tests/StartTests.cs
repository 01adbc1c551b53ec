using Torvitec.BleApp.Core.ViewModels;

namespace BleApp.Tests;

[Collection("DependencyService")]
public class StartTests
{
    [Fact]
    public void App_starts_as_android_starts_it_and_shows_the_appliance_list()
    {
        Assert.IsType<ApplianceListViewModel>(BleAppUnderTest.ApplianceList);
    }
}
