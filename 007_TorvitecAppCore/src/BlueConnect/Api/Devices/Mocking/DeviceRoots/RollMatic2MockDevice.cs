/*
 * Simulates a RollMatic 2 as a residential device: its advertisement carries the norm class and
 * the RollMatic 2 product id.
 */
using System;
using System.Collections.Generic;
using SAL.BlueConnect.API;
using SAL.BlueConnect.API.Devices;
using UTIL.Bluetooth;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.DeviceRoots
{
    /// <summary>
    /// A roller door operator of the RollMatic 2 series.
    /// </summary>
    public class RollMatic2MockDevice : BaseMockDevice
    {
        public RollMatic2MockDevice(Guid deviceId) : base(deviceId, MockAdvertisement.Residential(DeviceClassConstants.ROLLMATIC_2))
        {
            Engine = EngineType.ROLLMATIC2_E;
        }

        public override bool IsNorm => true;

        /// <summary>
        /// Properties come from the menu concept instead of a fixed set, as they do for the
        /// SupraMatic and SilentDrive mocks.
        /// </summary>
        protected override DeviceProperties GenerateMockProperties() => GetPropertiesFromMenuConcept();

        public override List<DeviceAction> GrantedChannels => MockChannels.Residential();
    }
}
