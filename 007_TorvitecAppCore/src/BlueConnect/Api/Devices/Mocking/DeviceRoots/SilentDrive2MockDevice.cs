using System;
using System.Collections.Generic;
using SAL.BlueConnect.API;
using SAL.BlueConnect.API.Devices;
using UTIL.Bluetooth;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.DeviceRoots
{
    /// <summary>
    /// A SilentDrive 2 operator; the library reports it under the RollMatic 2 product, its product id tells it apart.
    /// </summary>
    public class SilentDrive2MockDevice : BaseMockDevice
    {
        public SilentDrive2MockDevice(Guid deviceId) : base(deviceId, MockAdvertisement.Residential(DeviceClassConstants.SILENTDRIVE_2))
        {
            Engine = EngineType.GTA4_E;
        }

        public override bool IsNorm => true;

        protected override DeviceProperties GenerateMockProperties() => GetPropertiesFromMenuConcept();

        public override List<DeviceAction> GrantedChannels => MockChannels.Residential();
    }
}
