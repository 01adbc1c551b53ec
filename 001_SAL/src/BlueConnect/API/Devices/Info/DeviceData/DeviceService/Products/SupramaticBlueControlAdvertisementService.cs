/*
 * Reads a Supramatic BlueControl advertisement: data[4] holds both position state and engine type,
 * split with GetNumberFromShiftOperation, data[5] the opening progress and data[6] the maintenance
 * flag; ToString appends emergency battery and low-battery state to the base text.
 */
using UTIL.Extensions;

namespace SAL.BlueConnect.API.Devices.Info.DeviceData.DeviceService.Products
{
    public sealed class SupramaticBlueControlAdvertisementService : ServiceProduct
    {
        internal SupramaticBlueControlAdvertisementService(byte deviceClass, byte[] data) : base(deviceClass, data)
        {
            ParseData(data);
        }

        internal override EngineType.EngineClass EngineClass => EngineType.EngineClass.WOHNUNGSBAU;

        public override string ToString()
        {
            return base.ToString() +
                string.Format("\nEmergencyBatteryUsage=\"{0}\",\nLow-Battery=\"{1}\"",
                EmergencyMode, LowBatteryState);
        }

        protected override void ParseDeviceDependentData(byte[] data)
        {
            // Arrays shorter than seven bytes throw IndexOutOfRangeException in this method.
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
