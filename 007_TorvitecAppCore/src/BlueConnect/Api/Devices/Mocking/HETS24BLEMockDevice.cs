/*
 * Defines a mock device advertised with the WELTARIO class and BLE constants and running on the
 * HETBLE engine. Its properties come from the menu concept, and it reports a fixed control unit
 * software version.
 */
using SAL.BlueConnect.API;
using SAL.BlueConnect.API.Devices;
using System;
using System.Collections.Generic;
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.DeviceRoots;
using UTIL.Bluetooth;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking
{
    public class HETS24BLEMockDevice : BaseMockDevice
    {
        public HETS24BLEMockDevice(Guid deviceId) : base(deviceId, MockAdvertisement.For(DeviceClassConstants.WELTARIO_CLASS, DeviceClassConstants.WELTARIO_BLE))
        {
            Engine = EngineType.HETBLE;
        }

        /// <summary>
        /// Marks this mock as a WELTARIO device; only light toggling and learning are granted as
        /// channels.
        /// </summary>
        public override bool IsWeltario => true;

        protected override DeviceProperties GenerateMockProperties() => GetPropertiesFromMenuConcept();

        /// <summary>
        /// Each access builds a new list, so a caller changing it leaves later reads unaffected;
        /// CHANNEL_2 is listed before CHANNEL_1.
        /// </summary>
        public override List<DeviceAction> GrantedChannels => new List<DeviceAction>
        {
            DeviceAction.CHANNEL_2,
            DeviceAction.CHANNEL_1,
        };

        public override String SoftwareVersionControlUnit => "EE001813-00.bf";
    }
}
