/*
 * Decodes the device-dependent part of an advertisement payload into the state held by the
 * ServiceProduct base: position, engine, opening progress, maintenance and light flags, and
 * battery. The constructor hands the payload to the base and then calls ParseData. The override
 * reads fixed offsets 4 to 7, so the payload needs at least eight bytes.
 */
using UTIL.Extensions;

namespace SAL.BlueConnect.API.Devices.Info.DeviceData.DeviceService.Products
{
    public class SilentDriveTelnoTraAdvertisementService : ServiceProduct
    {
        internal SilentDriveTelnoTraAdvertisementService(byte deviceClass, byte[] data) : base(deviceClass, data)
        {
            ParseData(data);
        }

        internal override EngineType.EngineClass EngineClass { get => EngineType.EngineClass.WOHNUNGSBAU; }

        public override string ToString()
        {
            return base.ToString() +
                $"\nEmergencyBatteryUsage=\"{EmergencyMode}\"," +
                $"\nLow-Battery=\"{LowBatteryState}\"," +
                $"\nLightOn=\"{LightOn}\"";
        }

        protected override void ParseDeviceDependentData(byte[] data)
        {
            var statusByte = data[4];
            var positionState = (byte)statusByte.GetNumberFromShiftOperation(1, 4, 0);
            // With only a default branch, every extracted value is cast to PositionState,
            // including values that have no named member.
            switch (positionState)
            {
                default:
                    PositionState = (PositionState)positionState;
                    break;
            }

            var latchLockingUnlocking = (byte)statusByte.GetNumberFromShiftOperation(5, 4, 4);
            // The engine combines this product's fixed engine class with the value taken from the
            // same status byte.
            DeviceEngine = new EngineType(EngineClass, latchLockingUnlocking);
            OpeningProgressState = data[5];
            // The raw byte is halved with float division, so 200 becomes 100 and 255 becomes
            // 127.5.
            OpeningProgressState /= 2f;

            var loadingByte = data[6];
            MaintenanceRequired = DeviceData.GetBitFromByte(loadingByte, 1);
            LightOn = DeviceData.GetBitFromByte(loadingByte, 2);

            BatteryState = new BatteryState(data[7]);
        }
    }
}
