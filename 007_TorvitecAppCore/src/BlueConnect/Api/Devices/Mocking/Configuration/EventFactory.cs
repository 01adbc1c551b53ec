/*
 * Builds mock service-maintenance data by casting the service kind to a byte and passing it, with
 * the value and the product class and id, to ServiceData.CreateServiceData.
 */
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Configuration
{
    public static class EventFactory
    {
        public static IServiceData CreateServiceData(ServiceType serviceType, uint value, byte productClass = 3, byte productId = 0)
        {
            return ServiceData.CreateServiceData((byte)serviceType, value, productClass, productId);
        }
    }
}
