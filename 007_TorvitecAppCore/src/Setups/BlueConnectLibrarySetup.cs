/*
 * Builds one device explorer provider through the container and registers it, its discovery and
 * its communication lock as singletons, so all three resolve to objects from that one provider.
 */
using Torvitec.App.Core.BlueConnect.Api;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using MvvmCross.IoC;

namespace Torvitec.App.Core.Setups
{
    public class BlueConnectLibrarySetup : IComponentSetup
    {
        public void Initialize(IMvxIoCProvider ioc)
        {
            var exploreProvider = ioc.IoCConstruct<DefaultDeviceExplorerProvider>();
            ioc.RegisterSingleton<IDeviceExplorerProvider>(exploreProvider);
            ioc.RegisterSingleton<IDeviceDiscovery>(exploreProvider.Discovery);
            ioc.RegisterSingleton<ICommunicationLock>(exploreProvider.CommunicationLock);
        }
    }
}
