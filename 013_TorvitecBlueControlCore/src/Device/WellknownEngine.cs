/*
 * Offers the known engines as shared Engine values. All lists the eleven drive engines in
 * declaration order but leaves out Unknown, which wraps the NONE value. Both aliases name the same
 * library enum.
 */
using System.Collections.Generic;
using DeviceEngine = SAL.BlueConnect.API.Devices.EngineType.Engine;
using NugetEngine = SAL.BlueConnect.API.Devices.EngineType.Engine;

namespace Torvitec.BlueControl.Core.Device
{
    public static class WellknownEngine
    {
        public static Engine WA500FUSTA { get; } = new Engine(DeviceEngine.STA_500_FU);
        public static Engine WA500FU { get; } = new Engine(DeviceEngine.WA500_FU);
        public static Engine DDS6 { get; } = new Engine(DeviceEngine.DD_S6_ENGINE);
        public static Engine ITO500FU { get; } = new Engine(DeviceEngine.ITO_500_FU);
        public static Engine WA500 { get; } = new Engine(DeviceEngine.WA_500);

        public static Engine DD { get; } = new Engine(DeviceEngine.DD_ENGINE);
        public static Engine Antrieb560T { get; } = new Engine(DeviceEngine.DOCK_LEVELLER_560_T);
        public static Engine Antrieb560S { get; } = new Engine(DeviceEngine.DOCK_LEVELLER_560_S);
        public static Engine Antrieb560HTLV { get; } = new Engine(DeviceEngine.DOCK_LEVELLER_560_HTLV);
        public static Engine Antrieb560VF { get; } = new Engine(DeviceEngine.DOCK_LEVELLER_560_VF);
        public static Engine Antrieb560VT { get; } = new Engine(DeviceEngine.DOCK_LEVELLER_560_VT);
        /// <summary>
        /// Unknown is not in All, so code that iterates All never meets the NONE engine.
        /// </summary>
        public static Engine Unknown { get; } = new Engine(NugetEngine.NONE);
        public static IEnumerable<Engine> All { get; } = new Engine[] { WA500FUSTA, WA500FU, DDS6, ITO500FU, WA500, DD, Antrieb560T, Antrieb560S, Antrieb560HTLV, Antrieb560VF, Antrieb560VT };
    }
}
