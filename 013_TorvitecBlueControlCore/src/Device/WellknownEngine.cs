using System.Collections.Generic;
using DeviceEngine = SAL.BlueConnect.API.Devices.EngineType.Engine;
using NugetEngine = SAL.BlueConnect.API.Devices.EngineType.Engine;

namespace Torvitec.BlueControl.Core.Device
{
    public static class WellknownEngine
    {
        public static Engine WA500FUSTA { get; } = new Engine(DeviceEngine.WA500FUSTA);
        public static Engine WA500FU { get; } = new Engine(DeviceEngine.WA500FU);
        public static Engine DDS6 { get; } = new Engine(DeviceEngine.DDS6);
        public static Engine ITO500FU { get; } = new Engine(DeviceEngine.ITO500FU);
        public static Engine WA500 { get; } = new Engine(DeviceEngine.WA500);

        public static Engine DD { get; } = new Engine(DeviceEngine.DD);
        public static Engine Antrieb560T { get; } = new Engine(DeviceEngine.Antrieb560T);
        public static Engine Antrieb560S { get; } = new Engine(DeviceEngine.Antrieb560S);
        public static Engine Antrieb560HTLV { get; } = new Engine(DeviceEngine.Antrieb560HTLV);
        public static Engine Antrieb560VF { get; } = new Engine(DeviceEngine.Antrieb560VF);
        public static Engine Antrieb560VT { get; } = new Engine(DeviceEngine.Antrieb560VT);
        public static Engine Unknown { get; } = new Engine(NugetEngine.Unknown);
        /// <summary>
        /// All holds every named engine except Unknown.
        /// </summary>
        public static IEnumerable<Engine> All { get; } = new Engine[] { WA500FUSTA, WA500FU, DDS6, ITO500FU, WA500, DD, Antrieb560T, Antrieb560S, Antrieb560HTLV, Antrieb560VF, Antrieb560VT };
    }
}
