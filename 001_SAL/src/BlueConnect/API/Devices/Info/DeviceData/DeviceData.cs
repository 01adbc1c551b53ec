using SAL.BlueConnect.API.Devices.BluetoothDevice;
using SAL.BlueConnect.API.Devices.Info.DeviceData.DeviceService;
using System;
using System.Linq;

namespace SAL.BlueConnect.API.Devices.Info.DeviceData
{
    /// <summary>
    /// Veraebeitende Klasse von BLS-DeviceData
    /// allerdings aus der BLC-Perspektive.
    /// </summary>
    public abstract class DeviceData
    {
        /// <summary>
        /// Gibt die Daten als byte array zurück.
        /// </summary>
        public byte[] Data { get; private set; }

        /// <summary>
        /// Gibt den Typ der Daten aus Bluetooth Perspektive zurück.
        /// </summary>
        public DataType Type { get; private set; }

        /// <summary>
        /// Returns the exakt DeviceID value.
        /// </summary>
        public ushort DeviceID { get; protected set; }

        public string DeviceIDAsString { get; protected set; }

        /// <summary>
        /// Gibt die SerialNumber der Daten zurück.
        /// </summary>
        public SerialNumber SerialNumber { get; protected set; }

        /// <summary>
        /// Gibt die länge der Daten zurück.
        /// </summary>
        public byte Length { get; protected internal set; }

        /// <summary>
        /// Gibt den BlueConnectType der Daten zurück.
        /// </summary>
        public DeviceService.BlueConnectType BlueConnectType
        {
            // With no service parsed, TelnoTra is reported by default.
            get
            {
                if (Service != null)
                {
                    return Service.Type;
                }
                return BlueConnectType.TelnoTra;
            }
        }

        /// <summary>
        /// Gibt den Dienst der BLC-Daten zurück.
        /// </summary>
        public BlueConnectAdvertisementService Service { get; protected internal set; }

        /// <summary>
        /// Gets or sets the position from byte in ble advertisement.
        /// </summary>
        /// <value>The position.</value>
        protected internal byte Position { get; set; }

        /// <summary>
        /// Gibt die ProtectionPeriode zurück
        /// Gibt an ob der Türantrieb in einem AIphonRoom/ServicePeriode ist.
        /// </summary>
        public bool ProtectionActive { get; protected internal set; }

        protected DeviceData(byte[] data, DataType type)
        {
            SerialNumber = new SerialNumber();
            Data = data;
            Type = type;
            Position = 0;
        }

        /// <summary>
        /// Creaate an object for the given input.
        /// If an emppty advertisement is send an <see cref="EmptyDeviceData"/> will be createed.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="Type"></param>
        /// <returns></returns>
        public static DeviceData CreateDeviceData(byte[] data, DataType type)
        {
            // Only BLE_ADVERTISEMENT payloads are parsed as advertisement data; all other types
            // yield an empty object.
            if (type == DataType.BLE_ADVERTISEMENT)
            {
                return new BLEAdvertisementData(data, type);
            }
            return new EmptyDeviceData(data, type);
        }

        /// <summary>
        /// Converts Data to a hex-string.
        /// </summary>
        /// <returns></returns>
        public string DataAsHexString()
        {
            if (Data == null)
            {
                return "";
            }
            return BitConverter.ToString(Data);
        }

        /// <summary>
        /// Position is one-based: 1 tests the lowest bit, 8 the highest; 0 or values above 32 do
        /// not test a bit of the byte.
        /// </summary>
        public static bool GetBitFromByte(byte b, int position)
        {
            return (b & (1 << (position - 1))) != 0;
        }

        /// <summary>
        /// Gibt ein leeres DeviceData-Objekt zurück.
        /// </summary>
        public static DeviceData Empty
        {
            get
            {
                // Each access creates a new instance, so two Empty values are never the same
                // reference.
                return new EmptyDeviceData(new byte[] { }, DataType.UNKNOWN);
            }
        }

        /// <summary>
        /// Abstrakte Methode zur Datenverarbeitung der empfangenen
        /// Bluetooth-Datenpakete.
        /// </summary>
        /// <param name="data">BLE-Datenpaket</param>
        internal abstract void ParseData(byte[] data);

        /// <summary>
        /// To be overridden in DeviceData Classes
        /// Only the local name will be shown full else there will only be shown hex data.
        /// </summary>
        /// <returns></returns>
        public abstract override string ToString();
    }
}
