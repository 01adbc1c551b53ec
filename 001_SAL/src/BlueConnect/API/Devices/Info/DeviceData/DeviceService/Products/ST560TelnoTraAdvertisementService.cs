/*
 * Decodes an ST560 advertisement; the constructor hands the bytes to ParseData, and the
 * device-dependent override reads engine type from data[4], position state from data[5], opening
 * progress from data[6] and the maintenance flag from data[7].
 */
using UTIL.Extensions;

namespace SAL.BlueConnect.API.Devices.Info.DeviceData.DeviceService.Products
{
    internal sealed class ST560TelnoTraAdvertisementService : ServiceProduct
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
        internal ST560TelnoTraAdvertisementService(byte deviceClass, byte[] data) : base(deviceClass, data)
        {
            ParseData(data);
        }

        internal override EngineType.EngineClass EngineClass => EngineType.EngineClass.INDUSTRIE;

        public override string ToString()
        {
            return base.ToString();
        }

        protected override void ParseDeviceDependentData(byte[] data)
        {
            // Arrays shorter than eight bytes make these reads throw IndexOutOfRangeException.
            byte tmpValue = data[4];
            DeviceEngine = new EngineType(EngineClass, tmpValue);

            // Cast straight to the enum; a byte with no named member stays as that number.
            PositionState = (PositionState)data[5];

            OpeningProgressState = data[6];
            // Halves the raw value, so a raw 200 becomes 100.
            OpeningProgressState /= 2;

            tmpValue = data[7];
            MaintenanceRequired = DeviceData.GetBitFromByte(tmpValue, 1);
        }
    }
}
