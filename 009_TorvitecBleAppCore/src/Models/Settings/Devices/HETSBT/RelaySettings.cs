/*
 * Holds one relay's configuration: the device action fixed at construction, plus a function and
 * holding time that default to Tentative and For1Second.
 */
using SAL.BlueConnect.API.Devices;

namespace Torvitec.BleApp.Core.Models.Settings.Devices.HETSBT
{
    public class RelaySettings
    {
        public DeviceAction Action { get; }

        public RelayFunction Function { get; set; } = RelayFunction.Tentative;

        public RelayHoldingTime HoldingTime { get; set; } = RelayHoldingTime.For1Second;

        public RelaySettings(DeviceAction action)
        {
            Action = action;
        }
    }
}
