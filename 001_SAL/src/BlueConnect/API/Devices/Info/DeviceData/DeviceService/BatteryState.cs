/*
 * Splits one battery byte into a charging flag, taken from its most significant bit, and a charge
 * level built from the other seven bits.
 */
using System.Collections;
using UTIL.Extensions;

namespace SAL.BlueConnect.API.Devices.Info.DeviceData.DeviceService
{
    public class BatteryState
    {
        public byte ChargeLevel { get; private set; }
        public bool IsCharging { get; private set; }

        public BatteryState(byte loading)
        {
            DetectBatteryStates(loading);
        }

        private void DetectBatteryStates(byte loadingByte)
        {
            var byteMask = new BitArray(new byte[] { loadingByte });
            IsCharging = byteMask.Get(7);
            // BitArray puts the byte's lowest bit at index 0, so index 7 is the top bit; clearing
            // it keeps the charging flag out of the level.
            byteMask.Set(7, false);

            ChargeLevel = byteMask.ConvertToByte();
        }

        public override string ToString()
        {
            return $"IsCharging = {IsCharging}, ChargeLevel = {ChargeLevel}";
        }
    }
}
