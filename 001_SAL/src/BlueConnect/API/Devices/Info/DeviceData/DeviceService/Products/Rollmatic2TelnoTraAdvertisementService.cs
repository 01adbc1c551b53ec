using UTIL.Extensions;

namespace SAL.BlueConnect.API.Devices.Info.DeviceData.DeviceService.Products
{
    /// <summary>
    /// Repräsentiert ein Rollmatic-2 Device Daten.
    /// aus BLS-Perspektive.
    /// </summary>
    public sealed class Rollmatic2TelnoTraAdvertisementService : ServiceProduct
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceClass">Geräteklasse des Devices</param>
        /// <param name="data">Daten des Bluetooth TelnoTra-Diensts</param>
        internal Rollmatic2TelnoTraAdvertisementService(byte deviceClass, byte[] data) : base(deviceClass, data)
        {
            ParseData(data);
        }

        /// <summary>
        /// For the Rollmatic the engineClass called class to
        /// get the exact engine type class
        /// </summary>
        internal override EngineType.EngineClass EngineClass
        {
            get
            {
                return EngineType.EngineClass.WOHNUNGSBAU;
            }
        }

        /// <summary>
        /// Gibt eine Zeichenkette zurück, die das aktuelle Objekt darstellt.
        /// </summary>
        /// <returns>Eine Zeichenfolge, die das aktuelle Objekt darstellt.</returns>
        public override string ToString()
        {
            return base.ToString() +
                "\nEmergencyBatteryUsage=\"" + EmergencyMode +
                "\",\nLow-Battery=\"" + LowBatteryState + "\"";
        }

        /// <summary>
        /// In this method will be gave some characters to data specific parts for the Rollmatic2
        /// </summary>
        /// <param name="data"> Data input for the deviceDependent stuff</param>
        protected override void ParseDeviceDependentData(byte[] data)
        {
            // Byte 4 holds two 4-bit fields: position state in the low nibble, engine data in the
            // high nibble.
            byte gateConfig = data[4];     //OpenLockState
            byte openness = (byte)gateConfig.GetNumberFromShiftOperation(1, 4, 0);
            PositionState = (PositionState)openness;

            var engineData = (byte)gateConfig.GetNumberFromShiftOperation(5, 4, 4);
            DeviceEngine = new EngineType(EngineClass, engineData);

            OpeningProgressState = data[5];
            // Raw progress counts half percent steps; e.g. raw 101 gives 50.5 percent, and 255
            // gives 127.5.
            OpeningProgressState /= 2f;

            gateConfig = data[6]; // MaintenanceStates + Kontaktmodul
            MaintenanceRequired = DeviceData.GetBitFromByte(gateConfig, 1);
            AlertContact = DeviceData.GetBitFromByte(gateConfig, 2);
        }
    }
}
