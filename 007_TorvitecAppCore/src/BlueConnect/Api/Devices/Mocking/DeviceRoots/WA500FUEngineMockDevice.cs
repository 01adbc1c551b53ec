using System;
using System.Collections.Generic;
using SAL.BlueConnect.API.Devices;
using UTIL.Bluetooth;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.DeviceRoots
{
    /// <summary>
    /// An industrial door control driving a WA500 FU engine.
    /// </summary>
    public class WA500FUEngineMockDevice : BaseMockDevice
    {
        public WA500FUEngineMockDevice(Guid deviceId) : base(deviceId, MockAdvertisement.Industrial(DeviceClassConstants.ST560))
        {
            Engine = EngineType.STRG560;
            // Menu 60 is the function menu of the controls' menu concepts.
            AnswerFunctionMenu(60);
        }

        public override bool IsIndustry => true;

        public override string SoftwareVersionControlUnit { get; set; } = "EE001780-03.aa";

        public override List<DeviceAction> GrantedChannels => MockChannels.Industrial();
    }
}
