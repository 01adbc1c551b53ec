using UTIL.Extensions;

namespace SAL.BlueConnect.API.Devices.Info.DeviceData.DeviceService.Products
{
    /// <summary>
    /// Alle BlueControl-Geräte senden dieselben Advertisement-Service-Pakete
    /// </summary>
    internal class ST560BlueControlAdvertisementService : ServiceProduct
    {
        /// <summary>
        /// Byte-Länge der Daten im Advertisement-Datenstrom
        /// </summary>
        private const byte DATA_LENGTH = 1;

        /// <summary>
        /// Konstruktor welcher immer den Geräteklasse sowie das bytearray erwarten muss
        /// </summary>
        /// <param name="deviceClass">Geräteklasse</param>
        /// <param name="data">ByteArray</param>
        internal ST560BlueControlAdvertisementService(byte deviceClass, byte[] data) : base(deviceClass, data)
        {
            // Runs the byte parsing right away, so every property is filled once construction
            // finishes.
            ParseData(data);
        }

        internal override EngineType.EngineClass EngineClass => EngineType.EngineClass.INDUSTRIE;


        protected override void ParseDeviceDependentData(byte[] data)
        {
            // Byte 4 holds the whole engine type. The Supramatic classes instead share byte 4
            // between engine type and position.
            byte tmpValue = data[4];
            DeviceEngine = new EngineType(EngineClass, tmpValue);

            // The raw byte is cast without a range check, so a value with no matching
            // PositionState member is kept as a plain number.
            PositionState = (PositionState)data[5]; 

            OpeningProgressState = data[6];
            // Halving the raw byte gives the progress value, for example 200 becomes 100 and 201
            // becomes 100 after integer division.
            OpeningProgressState /= 2;

            tmpValue = data[7];
            MaintenanceRequired = DeviceData.GetBitFromByte(tmpValue, 1);
        }
    }
}
