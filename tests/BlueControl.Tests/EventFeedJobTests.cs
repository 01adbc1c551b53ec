/*
 * Checks through the running app that the error-type filter of the service warnings feed hides
 * error events and shows them again. The test connects as service to a mock control and loads the
 * feed. It forces the error filter active, then toggles it twice and checks the shown events after
 * each toggle.
 */
using Torvitec.BlueControl.Core.ServiceAndMaintenance;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels;

namespace BlueControl.Tests;

public class EventFeedJobTests
{
    [Fact]
    public async Task A_toggled_event_type_filter_hides_and_shows_the_events_of_that_type()
    {
        var host = BlueControlUnderTest.Start();
        await host.ScanAsServiceAsync("mock:control560:wa500fu:bestcase:teached");
        var feed = (await host.WaitFor<ServiceAndMaintenanceViewModel>()).WarningsViewModel;
        await BlueControlUnderTest.ShowAndLoad(feed);
        var errors = feed.HeaderViewModel.FilterViewModels.Single(f => f.EventType == EventType.Error);
        // Evaluated afresh on each call, so each assertion sees the content as it stands after the
        // latest toggle.
        bool ErrorsShown() => feed.Content.OfType<EventViewModel>().Any(e => e.EventType == EventType.Error);
        // The filters are kept across starts, as the app keeps them.
        if (!errors.Active)
            errors.ToggleCommand.Execute(null);
        Assert.True(ErrorsShown());

        errors.ToggleCommand.Execute(null);
        Assert.False(ErrorsShown());
        errors.ToggleCommand.Execute(null);
        Assert.True(ErrorsShown());
    }
}
