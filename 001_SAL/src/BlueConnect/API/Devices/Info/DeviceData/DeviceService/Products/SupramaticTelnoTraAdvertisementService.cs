/*
 * Decodes Supramatic advertisement bytes into ServiceProduct properties under engine class
 * WOHNUNGSBAU; one byte, data[4], yields both position state and engine type, while progress and
 * maintenance follow in data[5] and data[6].
 */
using UTIL.Extensions;

namespace SAL.BlueConnect.API.Devices.Info.DeviceData.DeviceService.Products
{
    public sealed class SupramaticTelnoTraAdvertisementService : ServiceProduct
    {
        internal SupramaticTelnoTraAdvertisementService(byte deviceClass, byte[] data) : base(deviceClass, data)
        {
            ParseData(data);
        }

        internal override EngineType.EngineClass EngineClass => EngineType.EngineClass.WOHNUNGSBAU;

        public override string ToString()
        {
            // Appends EmergencyMode and LowBatteryState as two more lines after the base text.
            return base.ToString() +
                string.Format("\nEmergencyBatteryUsage=\"{0}\",\nLow-Battery=\"{1}\"",
                EmergencyMode, LowBatteryState);
        }

        protected override void ParseDeviceDependentData(byte[] data)
        {
            // Needs at least seven bytes, else an index here or below throws
            // IndexOutOfRangeException.
            byte tmpValue = data[4];
            byte tmpPositionState = (byte)tmpValue.GetNumberFromShiftOperation(1, 4, 0);
            PositionState = (PositionState)tmpPositionState;

            byte tmpEngineType = (byte)tmpValue.GetNumberFromShiftOperation(5, 4, 4);
            DeviceEngine = new EngineType(EngineClass, tmpEngineType);

            OpeningProgressState = data[5];
            // Halves the raw value: raw 200 gives 100.
            OpeningProgressState /= 2;

            tmpValue = data[6];
            MaintenanceRequired = DeviceData.GetBitFromByte(tmpValue, 1);
        }
    }
}
