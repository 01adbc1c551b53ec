/*
 * Holds one device's production details: supplier number, week, year, serial number, device id and
 * an EE number. The constructor stores the values once and read-only getters expose them. ToString
 * prints them as German-labelled lines.
 */
using System;

namespace SAL.BlueConnect.API.Devices.Info.DeviceData
{
    public class ProductionData
    {
        private UInt16 _deliveryNumber;
        private byte _week;
        /// <summary>
        /// A single byte, so the year can only be 0 to 255.
        /// </summary>
        private byte _year;
        private uint _serialnumber;
        private UInt16 _deviceId;
        private string _eeNumber;

        /// <summary>
        /// Stores the arguments as given, without checks; eeNumber may be null.
        /// </summary>
        public ProductionData(UInt16 deliveryNumber, byte week, byte year, uint serialnumber, UInt16 deviceId, string eeNumber)
        {
            _deliveryNumber = deliveryNumber;
            _week = week;
            _year = year;
            _serialnumber = serialnumber;
            _deviceId = deviceId;
            _eeNumber = eeNumber;
        }

        public UInt16 DeliveryNumber
        {
            get
            {
                return _deliveryNumber;
            }
        }

        public byte Week
        {
            get
            {
                return _week;
            }
        }

        public byte Year
        {
            get
            {
                return _year;
            }
        }

        public uint Serialnumber
        {
            get
            {
                return _serialnumber;
            }
        }

        public UInt16 DeviceID
        {
            get
            {
                return _deviceId;
            }
        }

        public string EENumber
        {
            get
            {
                return _eeNumber;
            }
        }

        /// <summary>
        /// Each field after the first starts on a new line with a leading space. A null EENumber
        /// prints as empty text.
        /// </summary>
        public override string ToString()
        {
            return  "Liferant: " + DeliveryNumber.ToString() + 
                    "\n Produktionswoche: " + Week.ToString() +
                    "\n Produktionsjahr " + Year.ToString() + 
                    "\n Seriennummer: " + Serialnumber.ToString() +
                    "\n GeräteID: " + DeviceID.ToString() +
                    "\n EEBaugruppe: " + EENumber;


        }


    }

}
