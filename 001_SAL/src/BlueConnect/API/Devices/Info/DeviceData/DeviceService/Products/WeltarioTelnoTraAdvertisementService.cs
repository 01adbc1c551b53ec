using SAL.BlueConnect.API.Devices.BluetoothDevice;

namespace SAL.BlueConnect.API.Devices.Info.DeviceData.DeviceService.Products
{
    /// <summary>
    /// Repräsentiert den Serive-Datensatz eines WELTARIO-Devices.
    /// aus BLS-Perspektive.
    /// </summary>
    public sealed class WeltarioTelnoTraAdvertisementService : ServiceProduct
    {
        /// <summary>
        /// Die ueber Bluetooth zu erwartende Länge
        /// der Daten für TelnoTra.
        /// </summary>
        private const byte DATA_LENGTH = 1;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceClass">Geräteklasse des Devices</param>
        /// <param name="data">Daten des Bluetooth TelnoTra-Diensts</param>
        internal WeltarioTelnoTraAdvertisementService(byte deviceClass, byte[] data) : base(deviceClass, data)
        {
            ParseData(data);
        }

        /// <summary>
        /// Parst die Werbedaten des Bluetooth TelnoTra-Diensts
        /// </summary>
        /// <param name="data">Werbedaten des Bluetooth TelnoTra-Diensts</param>
        protected override void ParseData(byte[] data)
        {
            // Reads only the first byte; an empty array throws here. Relay 1 is bit 1 and relay 2
            // is bit 2.
            byte relais = data[0];
            Relais1Open = DeviceData.GetBitFromByte(relais, 1);
            Relais2Open = DeviceData.GetBitFromByte(relais, 2);
        }

        /// <summary>
        /// Gibt die einzelnen Eigenschaften der Daten als Text zurück.
        /// </summary>
        /// <returns>Die Eigenschaften der Datenelemente als String</returns>
        public override string ToString()
        {
            return ",\nRelais1Open=" + Relais1Open + ",\nRelais2Open=" + Relais2Open;
        }

        /// <summary>
        /// The WELTARIO has no device dependent data.
        /// </summary>
        /// <param name="data"> complete data out of ble advertisement</param>
        protected override void ParseDeviceDependentData(byte[] data)
        {
            // WELTARIO defines no product-specific bytes, so nothing beyond the relay byte is parsed.
            return;
        }

        /// <summary>
        /// The engine class of the WELTARIO.
        /// </summary>
        internal override EngineType.EngineClass EngineClass
        {
            get
            {
                return EngineType.EngineClass.WELTARIO;
            }
        }
    }
}
