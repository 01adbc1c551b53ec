/*
 * Models a device serial number as a product class, a product id and a numeric serial, and
 * composes them into one digit string. The full constructor can correct class and id by matching
 * the digits of a given serial string against the known products of each device class. Equality
 * and the operators compare only that composed string.
 */
using System;
using System.Collections.Generic;
using UTIL.Bluetooth;

namespace SAL.BlueConnect.API.Devices.BluetoothDevice
{
    public class SerialNumber : IEquatable<SerialNumber>
    {
        public SerialNumber()
        {
            ProductClass = 0;
            ProductID = 0;
            SerialNo = 0;
        }
        public SerialNumber(string deviceSerialNo, byte productClass, byte productId, ulong serialNo)
        {
            ProductClass = productClass;
            ProductID = productId;
            SerialNo = serialNo;
            ValidateAndCorrect(deviceSerialNo);
        }

        private void ValidateAndCorrect(string deviceSerialNo)
        {
            // Correction runs only when the given string is non-empty and differs from the one
            // composed from the passed values.
            if (deviceSerialNo != DeviceSerialNo && !string.IsNullOrEmpty(deviceSerialNo))
            {
                string serialNo = string.Format("{0}", SerialNo);
                // Every occurrence of the serial's digits is removed, leaving the prefix; for
                // input "12345" with serial 345, the prefix is "12", which matches class 1 with
                // product 2 if class 1 lists product 2.
                string leadingNo = deviceSerialNo.Replace(serialNo, "");

                Dictionary<byte, List<byte>> productIds = new Dictionary<byte, List<byte>>
                {
                    { DeviceClassConstants.WELTARIO_CLASS, DeviceClassConstants.WELTARIOProductIDs },
                    { DeviceClassConstants.NORM_CLASS, DeviceClassConstants.NormProductIDs },
                    { DeviceClassConstants.INDUSTRIE_CLASS, DeviceClassConstants.IndustryProductIDs}
                };

                foreach (KeyValuePair<byte, List<byte>> pairs in productIds)
                {
                    foreach (byte productid in pairs.Value)
                    {
                        string dsn = string.Format("{0}{1}", pairs.Key, productid);
                        if (leadingNo == dsn)
                        {
                            ProductClass = pairs.Key;
                            ProductID = productid;
                            // This leaves only the inner loop, so the outer loop keeps checking
                            // the remaining classes.
                            break;
                        }
                    }
                }
            }
        }
        public byte ProductClass { get; set; }
        public byte ProductID { get; set; }
        public ulong SerialNo { get; set; }

        public string DeviceSerialNo
        {
            get
            {
                // The parts are joined with no separator and no padding, so class 1, product 23,
                // serial 4 and class 12, product 3, serial 4 both give "1234".
                return string.Format("{0}{1}{2}",
                    ProductClass,
                    ProductID,
                    SerialNo);
            }
        }
        public static SerialNumber Empty
        {
            get
            {
                return new SerialNumber()
                {
                    ProductClass = 0,
                    ProductID = 0,
                    SerialNo = 0
                };
            }
        }

        public static bool operator ==(SerialNumber left, SerialNumber right)
        {
            if (ReferenceEquals(left, null))
                return ReferenceEquals(right, null);
            return left.Equals(right);
        }

        public static bool operator !=(SerialNumber left, SerialNumber right)
        {
            return !(left == right);
        }

        public bool Equals(SerialNumber other)
        {
            if (ReferenceEquals(other, null))
                return false;
            // Equality compares the composed strings, so distinct triples with the same digit
            // string count as equal.
            return other.DeviceSerialNo.Equals(DeviceSerialNo, StringComparison.OrdinalIgnoreCase);
        }
    }
}
