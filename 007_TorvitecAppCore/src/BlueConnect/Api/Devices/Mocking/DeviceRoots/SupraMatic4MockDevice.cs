/*
 * Simulates a SupraMatic 4 as a residential device with the GTA4_E engine, properties from the
 * menu concept and two channels.
 */
using System;
using System.Collections.Generic;
using SAL.BlueConnect.API;
using SAL.BlueConnect.API.Devices;
using UTIL.Bluetooth;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.DeviceRoots
{
    /// <summary>
    /// A garage door operator of the SupraMatic 4 series: impulse and light.
    /// </summary>
    public class SupraMatic4MockDevice : BaseMockDevice
    {
        public SupraMatic4MockDevice(Guid deviceId) : base(deviceId, MockAdvertisement.Residential(DeviceClassConstants.SUPRAMATIC_4))
        {
            Engine = EngineType.GTA4_E;
        }

        public override bool IsNorm => true;

        protected override DeviceProperties GenerateMockProperties() => GetPropertiesFromMenuConcept();

        /// <summary>
        /// Only channels 1 and 2 are granted, where SupraMatic4V2MockDevice grants the six
        /// residential channels. A new list is built on every read.
        /// </summary>
        public override List<DeviceAction> GrantedChannels => new List<DeviceAction>
        {
            DeviceAction.CHANNEL_1,
            DeviceAction.CHANNEL_2,
        };
    }
}
