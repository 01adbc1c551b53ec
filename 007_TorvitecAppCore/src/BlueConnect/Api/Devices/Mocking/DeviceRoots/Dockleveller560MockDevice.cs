/*
 * Simulates a dock leveller on an industrial control, advertising the 560 dock-leveller product id
 * under the industry class.
 */
using System;
using System.Collections.Generic;
using SAL.BlueConnect.API.Devices;
using UTIL.Bluetooth;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.DeviceRoots
{
    /// <summary>
    /// A dock leveller control 560.
    /// </summary>
    public class Dockleveller560MockDevice : BaseMockDevice
    {
        public Dockleveller560MockDevice(Guid deviceId) : base(deviceId, MockAdvertisement.Industrial(DeviceClassConstants.ST560_DOCK_LEVELLER))
        {
            // The engine comes from having the library parse a synthetic industry advertisement
            // that carries this engine byte.
            Engine = MockEngines.IndustryEngine(EngineType.Engine.DOCK_LEVELLER_560_T);
            // Menu 60 is the function menu of the controls' menu concepts.
            AnswerFunctionMenu(60);
        }

        public override bool IsIndustry => true;

        public override string SoftwareVersionControlUnit { get; set; } = "EE001780-05.aa";

        /// <summary>
        /// Only channel 1 is granted, where the ITO500 and WA500 mocks grant the five of
        /// MockChannels.Industrial.
        /// </summary>
        public override List<DeviceAction> GrantedChannels => new List<DeviceAction>
        {
            DeviceAction.CHANNEL_1,
        };
    }
}
