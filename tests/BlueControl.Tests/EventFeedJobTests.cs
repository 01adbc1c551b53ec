using Torvitec.BlueControl.Core.ServiceAndMaintenance;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels;

namespace BlueControl.Tests;

public class EventFeedJobTests
{
    [Fact]
    public async Task A_toggled_event_type_filter_hides_the_events_of_that_type()
    {
        var host = BlueControlTestHost.Start();
        await host.ScanAsServiceAsync("mock:control560:wa500fu:bestcase:teached");
        var feed = (await host.WaitFor<ServiceAndMaintenanceViewModel>()).WarningsViewModel;
        await BlueControlTestHost.ShowAndLoad(feed);
        var shown = feed.Content.OfType<EventViewModel>().ToList();
        var toggle = feed.HeaderViewModel.FilterViewModels.First(f => shown.Any(e => e.EventType == f.EventType));

        toggle.ToggleCommand.Execute(null);

        Assert.DoesNotContain(feed.Content.OfType<EventViewModel>(), e => e.EventType == toggle.EventType);
    }
}
