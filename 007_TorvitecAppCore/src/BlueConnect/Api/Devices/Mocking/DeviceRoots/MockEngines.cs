using SAL.BlueConnect.API.Devices;
using static SAL.BlueConnect.API.Devices.EngineType;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.DeviceRoots
{
    /// <summary>
    /// Engines without a ready-made profile on <see cref="EngineType"/> are read the way the
    /// library reads them from a real device: from the engine byte of an industry control's
    /// advertisement.
    /// </summary>
    internal static class MockEngines
    {
        public static EngineType IndustryEngine(Engine engine)
        {
            var advertisement = new byte[25];
            advertisement[2] = 0x01;    // product id
            advertisement[3] = 0x03;    // product class: industry
            advertisement[4] = 0x01;    // TelnoTra service active
            advertisement[8] = (byte)engine;
            return new ServiceState(advertisement, DataType.BLE_ADVERTISEMENT).Data.Service.ServiceProduct.DeviceEngine;
        }
    }
}
