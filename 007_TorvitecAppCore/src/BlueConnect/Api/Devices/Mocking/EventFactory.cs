/*
 * Shortens creation of mock service data by forwarding to ServiceData.CreateServiceDataFactory,
 * supplying product class 3 and product id 0 when the caller omits them.
 */
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking
{
    public static class EventFactory
    {
        public static IServiceData CreateServiceData(
            ServiceType serviceType,
            uint value,
            byte productClass = 3,
            byte productId = 0)
        {
            return ServiceData.CreateServiceDataFactory(
                serviceType,
                value,
                productClass,
                productId);
        }
    }
}
