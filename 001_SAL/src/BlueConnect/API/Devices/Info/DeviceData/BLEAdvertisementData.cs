/*
 * Turns a raw BLE advertisement payload into a manufacturer code, a device id split into product
 * class and product id, status flags, an optional service object and a serial number. The
 * constructor calls ParseData once on the stored Data, and the inherited Position moves forward as
 * fields are read. Each length check returns silently, so fields after it keep their defaults.
 * WELTARIO product 1 is handed to ParseOldWELTARIOAdvertisementStyle; every other device uses the
 * layout with the status byte and 13 service bytes at offset 4 and an 8-byte serial at offset 17.
 * The product type chosen here decides which ServiceProduct the TelnoTra or BlueControl service
 * builds.
 */
using System;
using System.Text;
using UTIL;
using UTIL.Bluetooth;
using SAL.BlueConnect.API.Devices.Info.DeviceData.DeviceService;
using SAL.BlueConnect.API.Devices.BluetoothDevice;
using SAL.BlueConnect.API.Devices.Info.DeviceData.DeviceService.Products;

namespace SAL.BlueConnect.API.Devices.Info.DeviceData
{
    /// <summary>
    /// Repräsentiert den Werbebroadcast eines Bluetooth Smart Devices
    /// aus BLS-Perspektive.
    /// </summary>
    public sealed class BLEAdvertisementData : DeviceData
    {
        /// <summary>
        /// Field sizes in bytes. In the newer layout the manufacturer code is at 0–1, the device id
        /// at 2–3, a 13-byte block at 4–16 and the serial at 17–24.
        /// </summary>
        private const byte MANUFACTURER_LENGTH = 2;
        private const byte SERIAL_NUMBER_LENGTH = 8;
        private const byte DEVICE_CLASS_LENGTH = 2;
        /// <summary>
        /// Size of the single status byte in the older WELTARIO layout.
        /// </summary>
        private const byte DATA_LENGTH = 1;
        /// <summary>
        /// Size of the block that starts with the status byte and is passed whole to the service.
        /// </summary>
        private const byte NEW_DATA_LENGTH = 13;


        /// <summary>
        /// Der Herstellercode des Devices.
        /// </summary>
        public UInt16 ManufacturerCode { get; private set; }

        /// <summary>
        /// Ein String, der den Herstellercode des Devices repräsentiert.
        /// </summary>
        public string ManufacturerCodeString { get; private set; }

        /// <summary>
        /// Gibt an ob die Uhrzeit bereits gestellt wurde.
        /// </summary>
        public bool ClockTimeSet { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="data">Werbedaten des Bluetooth Smart Devices</param>
        internal BLEAdvertisementData(byte[] data, DataType type)
          : base(data, type)
        {
            // Parses the array stored by the base constructor, so it must run after the base
            // constructor.
            ParseData(this.Data);
            // Length is a byte that starts at 0, so it becomes 12 here even when parsing stopped
            // early.
            Length += 12;
        }

        /// <summary>
        /// Parst die Werbedaten des Bluetooth Smart Devices.
        /// </summary>
        /// <param name="data">Werbedaten des Bluetooth Smart Devices</param>
        internal override void ParseData(byte[] data)
        {
            // With null data nothing is set; ManufacturerCodeString stays null and Service stays
            // null.
            if (data == null)
            {
                return;
            }

            if (data.Length < MANUFACTURER_LENGTH)
            {
                return;
            }

            // The number uses the host byte order, but the string keeps array order. On a
            // little-endian host, bytes 0x34 0x12 give ManufacturerCode 0x1234 and the string
            // "0x3412".
            ManufacturerCode = BitConverter.ToUInt16(data, 0);
            ManufacturerCodeString = "0x" + BitConverter.ToString(data, 0, MANUFACTURER_LENGTH).Replace("-", "");

            // The device id read below needs 4 bytes.
            if (data.Length < MANUFACTURER_LENGTH + DEVICE_CLASS_LENGTH)
            {
                return;
            }

            // Position is kept in step with the read offset so later reads and the service copy
            // start at the right byte.
            Position = 2;

            DeviceID = BitConverter.ToUInt16(data, 2);
            DeviceIDAsString = "0x" + BitConverter.ToString(data, 2, DEVICE_CLASS_LENGTH).Replace("-", "");

            Position = 4;

            // GetBytes of the value just read gives back data[2] and data[3] in order.
            // ProductClass is therefore data[3] and ProductID is data[2]; for example, data[2] =
            // 0x11 gives ProductID 17.
            byte[] temp = BitConverter.GetBytes(DeviceID);

            SerialNumber.ProductClass = temp[1];
            SerialNumber.ProductID = temp[0];

            // ALTER CODE FÜR WELTARIO BLUETOOTH 1.0
            if (SerialNumber.ProductClass == DeviceClassConstants.WELTARIO_CLASS && SerialNumber.ProductID == 1)
            {
                // WELTARIO with product id 1 uses the older layout with the serial number before the
                // status byte, so the new layout must not be applied.
                ParseOldWELTARIOAdvertisementStyle(data);
                return;
            }
            // ENDE ALTER CODE

            // BluetoothServiceState[BluetoothDeviceService]
            if (data.Length < MANUFACTURER_LENGTH + DEVICE_CLASS_LENGTH + NEW_DATA_LENGTH)
            {
                // Payloads of 4 to 16 bytes keep the manufacturer code and device id but get no
                // flags, service or serial.
                return;
            }

            // Status byte bits are one-based: bit 1 TelnoTra, bit 2 BlueControl, bit 3 clock set,
            // bit 5 protection.
            bool telnoTraActive = GetBitFromByte(data[Position], 1);
            bool blueControlActive = GetBitFromByte(data[Position], 2);
            ClockTimeSet = GetBitFromByte(data[Position], 3);
            ProtectionActive = GetBitFromByte(data[Position], 5);

            // Ende Bluetooth Dienst Status

            byte[] DeviceServiceDataArray = new byte[NEW_DATA_LENGTH];
            // The copy starts at the status byte, so the services read those same flags again at
            // their index 0.
            Buffer.BlockCopy(data, Position, DeviceServiceDataArray, 0, DeviceServiceDataArray.Length);

            ProductType productType;

            // For OATS and HCP3 a service object is only created when TelnoTra or BlueControl is
            // flagged, with TelnoTra taking precedence; otherwise Service stays null.
            switch (SerialNumber.ProductClass)
            {
                // NORM product ids default to Supramatic_Serie_4; only id 17 maps to Rollmatic_2.
                // For example, id 17 with the TelnoTra bit set gives a TelnoTra service with a
                // Rollmatic product.
                case DeviceClassConstants.NORM_CLASS:
                    productType = ProductType.Supramatic_Serie_4;
                    switch (SerialNumber.ProductID)
                    {
                        case 1:
                            productType = ProductType.Supramatic_Serie_4;
                            break;
                        case 2:
                            productType = ProductType.Supramatic_Serie_4;
                            break;
                        case 17:
                            productType = ProductType.Rollmatic_2;
                            break;
                    }

                    if (telnoTraActive)
                    {
                        Service = new TelnoTraAdvertisementService(DeviceServiceDataArray, productType);
                    }
                    else if (blueControlActive)
                    {
                        Service = new BlueControlAvertisementService(DeviceServiceDataArray, productType);
                    }
                    break;
                // Creates a TelnoTra service whatever the status flags say. WELTARIO id 1 never
                // gets here because it returned earlier.
                case DeviceClassConstants.WELTARIO_CLASS:
                    Service = new TelnoTraAdvertisementService(DeviceServiceDataArray, ProductType.WELTARIO);
                    break;
                // INDUSTRIE ids map 17 to the dock leveller, 33 to ST545 and every other id to
                // ST560.
                case DeviceClassConstants.INDUSTRIE_CLASS:
                    productType = ProductType.ST560;
                    switch (SerialNumber.ProductID)
                    {
                        case 1:
                            productType = ProductType.ST560;
                            break;
                        case 2:
                            productType = ProductType.ST560;
                            break;
                        case 17:
                            productType = ProductType.ST560_DOCK_LEVELLER;
                            break;
                        case 33:
                            productType = ProductType.ST545;
                            break;
                        default:
                            break;
                    }

                    if (telnoTraActive)
                    {
                        Service = new TelnoTraAdvertisementService(DeviceServiceDataArray, productType);
                    }
                    else if (blueControlActive)
                    {
                        Service = new BlueControlAvertisementService(DeviceServiceDataArray, productType);
                    }
                    break;
                // Other product classes leave Service null, so the base class reports
                // BlueConnectType as TelnoTra.
                default:
                    break;
            }

            // The serial needs 25 bytes in total; shorter payloads keep the flags and service but
            // leave SerialNo at its default.
            if (data.Length < MANUFACTURER_LENGTH + DEVICE_CLASS_LENGTH + NEW_DATA_LENGTH + SERIAL_NUMBER_LENGTH)
            {
                return;
            }

            // Moves from 4 to 17, just past the service block, where the serial starts.
            Position += NEW_DATA_LENGTH;

            // ALTER CODE FÜR HCP3 W2 (USA)
            if (SerialNumber.ProductClass == DeviceClassConstants.WELTARIO_CLASS && SerialNumber.ProductID == 2)
            {
                UInt16 manufactureYear = BitConverter.ToUInt16(data, (int)Position);
                Position += 2;
                UInt16 manufactureWeek = data[Position];
                Position += 1;
                UInt16 hardwareVersion = data[Position];
                Position += 1;
                UInt32 serialNumber = BitConverter.ToUInt32(data, (int)Position);

                SerialNumber.SerialNo = manufactureYear;
                SerialNumber.SerialNo = ConcatUlong(SerialNumber.SerialNo, manufactureWeek);
                SerialNumber.SerialNo = ConcatUlong(SerialNumber.SerialNo, hardwareVersion);
                SerialNumber.SerialNo = ConcatUlong(SerialNumber.SerialNo, serialNumber);
            }
            // ENDE ALTER CODE
            else
            {
                // All other devices read the 8 bytes at 17–24 as one number in host byte order.
                SerialNumber.SerialNo = BitConverter.ToUInt64(data, (int)Position);
            }

        }

        /// <summary>
        /// Older WELTARIO layout: serial fields at offsets 4 to 11, status byte at 12, and all remaining
        /// bytes passed to the service.
        /// </summary>
        private void ParseOldWELTARIOAdvertisementStyle(byte[] data)
        {
            // The older layout needs offsets 0–11; shorter payloads return before the serial is
            // set.
            if (data.Length < MANUFACTURER_LENGTH + DEVICE_CLASS_LENGTH + SERIAL_NUMBER_LENGTH)
            {
                return;
            }
            // ALTER CODE FÜR WELTARIO BLUETOOTH 1.0
            UInt16 manufactureYear = BitConverter.ToUInt16(data, 4);
            UInt16 manufactureWeek = data[6];
            UInt16 hardwareVersion = data[7];
            UInt32 serialNumber = BitConverter.ToUInt32(data, 8);

            // Same decimal joining as the newer WELTARIO id 2 path, using offsets 4–11.
            SerialNumber.SerialNo = manufactureYear;
            SerialNumber.SerialNo = ConcatUlong(SerialNumber.SerialNo, manufactureWeek);
            SerialNumber.SerialNo = ConcatUlong(SerialNumber.SerialNo, hardwareVersion);
            SerialNumber.SerialNo = ConcatUlong(SerialNumber.SerialNo, serialNumber);

            // The status byte follows the serial in this layout.
            Position = 12;

            // BluetoothServiceState[BluetoothDeviceService]
            if (data.Length < MANUFACTURER_LENGTH + DEVICE_CLASS_LENGTH + SERIAL_NUMBER_LENGTH + DATA_LENGTH)
            {
                // A 12-byte payload keeps its serial but gets no flags or service.
                return;
            }

            bool telnoTraActive = GetBitFromByte(data[Position], 1);
            bool blueControlActive = GetBitFromByte(data[Position], 2);
            ClockTimeSet = GetBitFromByte(data[Position], 3);
            ProtectionActive = GetBitFromByte(data[Position], 5);

            // Ende Bluetooth Dienst Status

            byte[] DeviceServiceDataArray = new byte[data.Length - Position];
            // Unlike the newer layout's fixed 13 bytes, every byte from offset 12 to the end goes
            // to the service.
            Buffer.BlockCopy(data, Position, DeviceServiceDataArray, 0, DeviceServiceDataArray.Length);

            ProductType productType;

            switch (SerialNumber.ProductClass)
            {
                case DeviceClassConstants.NORM_CLASS:
                    productType = ProductType.Supramatic_Serie_4;
                    if (SerialNumber.ProductID == 1)
                    {
                        productType = ProductType.Supramatic_Serie_4;
                    }

                    if (telnoTraActive)
                    {
                        Service = new TelnoTraAdvertisementService(DeviceServiceDataArray, productType);
                    }
                    else if (blueControlActive)
                    {
                        Service = new BlueControlAvertisementService(DeviceServiceDataArray, productType);
                    }
                    break;
                case DeviceClassConstants.WELTARIO_CLASS:
                    // Creates a TelnoTra service whatever the status flags say, just as in the
                    // newer layout.
                    Service = new TelnoTraAdvertisementService(DeviceServiceDataArray, ProductType.WELTARIO);
                    break;
                case DeviceClassConstants.INDUSTRIE_CLASS:
                    productType = ProductType.ST560;
                    if (SerialNumber.ProductID == 1)
                    {
                        productType = ProductType.ST560;
                    }

                    if (telnoTraActive)
                    {
                        Service = new TelnoTraAdvertisementService(DeviceServiceDataArray, productType);
                    }
                    else if (blueControlActive)
                    {
                        Service = new BlueControlAvertisementService(DeviceServiceDataArray, productType);
                    }
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Joins two ulongs and returns a new one
        /// </summary>
        /// <param name="b1"></param>
        /// <param name="b2"></param>
        /// <returns></returns>
        public static ulong Combine(ulong b1, ulong b2)
        {
            // Returns the arithmetic sum; for example, Combine(12, 34) is 46, not the digit join
            // that ConcatUlong gives.
            return b1 + b2;
        }

        /// <summary>
        /// Shifts a left by the number of decimal digits in b, then adds b. For example,
        /// ConcatUlong(12, 345) is 12 * 1000 + 345 = 12345. A b of 0 counts as one digit, so
        /// ConcatUlong(7, 0) is 70.
        /// </summary>
        private static ulong ConcatUlong(ulong a, ulong b)
        {
            if (b < 10)
            {
                return ((10 * a) + b);
            }
            if (b < 100)
            {
                return ((100 * a) + b);
            }
            if (b < 1000)
            {
                return ((1000 * a) + b);
            }
            if (b < 10000)
            {
                return ((10000 * a) + b);
            }
            if (b < 100000)
            {
                return ((100000 * a) + b);
            }
            if (b < 1000000)
            {
                return ((1000000 * a) + b);
            }
            if (b < 10000000)
            {
                return ((10000000 * a) + b);
            }
            if (b < 100000000)
            {
                return ((100000000 * a) + b);
            }
            return ((1000000000 * a) + b);
        }

        /// <summary>
        /// Gibt die einzelnen Eigenschaften der Daten als Text zurück.
        /// </summary>
        /// <returns>Die Eigenschaften der Datenelemente als String</returns>
        public override string ToString()
        {
            // A null Service adds nothing to the text. Otherwise the service's own text, which
            // starts with ",\n", is appended.
            return "BLEAdvertisementData:" +
                   "\nManufacturerCode=\"" + ManufacturerCode +
                   "\",\nManufacturerCodeString=\"" + ManufacturerCodeString +
                   "\",\nClockTimeSet=\"" + ClockTimeSet +
                   "\",\nProtectionActive=\"" + ProtectionActive +
                   "\",\nDeviceClass=\"" + DeviceClassConstants.NameForDevice[DeviceID] +
                   "\",\nSerialNumber=\"" + SerialNumber.DeviceSerialNo +
                   "\"" + Service;
        }
    }
}
