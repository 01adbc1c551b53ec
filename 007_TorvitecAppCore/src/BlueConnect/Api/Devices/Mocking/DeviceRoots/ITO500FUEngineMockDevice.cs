using System;
using System.Collections.Generic;
using SAL.BlueConnect.API.Devices;
using UTIL.Bluetooth;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.DeviceRoots
{
    /// <summary>
    /// An industrial door control driving an ITO500 FU engine.
    /// </summary>
    public class ITO500FUEngineMockDevice : BaseMockDevice
    {
        public ITO500FUEngineMockDevice(Guid deviceId) : base(deviceId, MockAdvertisement.Industrial(DeviceClassConstants.ST560))
        {
            Engine = MockEngines.IndustryEngine(EngineType.Engine.ITO_500_FU);
            // Menu 60 is the function menu of the controls' menu concepts.
            AnswerFunctionMenu(60);
        }

        public override bool IsIndustry => true;

        public override string SoftwareVersionControlUnit { get; set; } = "EE001780-03.aa";

        public override List<DeviceAction> GrantedChannels => MockChannels.Industrial();
    }
}
