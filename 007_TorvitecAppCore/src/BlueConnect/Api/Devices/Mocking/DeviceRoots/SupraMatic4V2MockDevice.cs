/*
 * Simulates the second SupraMatic 4 generation under its own product id. It shares the GTA4_E
 * engine of the first generation but grants all six residential channels.
 */
using System;
using System.Collections.Generic;
using SAL.BlueConnect.API;
using SAL.BlueConnect.API.Devices;
using UTIL.Bluetooth;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.DeviceRoots
{
    /// <summary>
    /// The second SupraMatic 4 generation, with the full set of garage door channels.
    /// </summary>
    public class SupraMatic4V2MockDevice : BaseMockDevice
    {
        /// <summary>
        /// SupraMatic4RenesasMockDevice derives from this class and changes only the control-unit
        /// software version.
        /// </summary>
        public SupraMatic4V2MockDevice(Guid deviceId) : base(deviceId, MockAdvertisement.Residential(DeviceClassConstants.SUPRAMATIC_4_2))
        {
            Engine = EngineType.GTA4_E;
        }

        public override bool IsNorm => true;

        protected override DeviceProperties GenerateMockProperties() => GetPropertiesFromMenuConcept();

        public override List<DeviceAction> GrantedChannels => MockChannels.Residential();
    }
}
