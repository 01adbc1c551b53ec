/*
 * Exposes the LiteDB collections for templates, filter states and the mock-device discovery
 * setting, plus an integer UserVersion that can be read and written.
 */
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed;
using Torvitec.BlueControl.Core.Templating;
using Torvitec.BlueControl.Core.Discovery;
using LiteDB;

namespace Torvitec.BlueControl.Core.Storage
{
    public interface IDatabaseCollectionProvider
    {
        ILiteCollection<TemplateConfiguration> Templates { get; }
        ILiteCollection<FilterState> Filters { get; }
        ILiteCollection<ShouldDiscoverMockDevicesState> MockDeviceDiscovery { get; }
        int UserVersion { get; set; }
    }
}
