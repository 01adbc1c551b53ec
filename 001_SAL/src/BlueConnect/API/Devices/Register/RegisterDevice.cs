/*
 * Builds a registration request from QR text: it validates the text, which throws on bad input,
 * parses it into RegisterDeviceData, then derives a Guid from the serial data. Product class 1
 * with product ID 1 uses the textual serial number. All other products pack the numeric serial,
 * class and product ID into the Guid bytes.
 */
using System;
using SAL.BlueConnect.API.Devices.Info;

namespace SAL.BlueConnect.API.Devices.Register
{
    public class RegisterDevice : IRegisterDevice
    {
        private Guid _deviceId;

        public RegisterDevice(string qrCodeData)
        {
            QRCodeValidator.Validate(qrCodeData);

            RegisterDeviceData = new RegisterDeviceData(qrCodeData);

            // The Guid is derived once here and never recomputed, so later changes to
            // RegisterDeviceData do not affect RegisterDeviceId.
            if (RegisterDeviceData != null && RegisterDeviceData.SerialNumber.ProductClass == 0x01 && RegisterDeviceData.SerialNumber.ProductID == 0x01)
            {
                _deviceId = CreateRegisterDeviceID();
            }
            else
            {
                _deviceId = CreateRegisterDeviceIDFromSerialNo();
            }
            CustomerID = RegisterDeviceData.CustomerID;
        }

        /// <summary>
        /// Copies the serial number's bytes to the start of a 16-byte array, with the product class
        /// at byte 8 and product ID at byte 9; a serial of 0 gives Guid.Empty.
        /// </summary>
        private Guid CreateRegisterDeviceIDFromSerialNo()
        {
            if (RegisterDeviceData == null)
            {
                return Guid.Empty;
            }

            Guid returnId = Guid.Empty;

            if (RegisterDeviceData.SerialNumber.SerialNo != 0)
            {
                var deviceId = BitConverter.GetBytes(RegisterDeviceData.SerialNumber.SerialNo);
                var id = new byte[16];
                id[8] = RegisterDeviceData.SerialNumber.ProductClass;
                id[9] = RegisterDeviceData.SerialNumber.ProductID;
                Buffer.BlockCopy(deviceId, 0, id, 0, deviceId.Length);
                returnId = new Guid(id);
            }
            return returnId;
        }

        private Guid CreateRegisterDeviceID()
        {
            if (RegisterDeviceData == null)
            {
                return Guid.Empty;
            }

            Guid returnId = Guid.Empty;
            // The 8 bytes of the parsed serial fill Guid bytes 0-7 and the rest stay zero; text
            // that is not a UInt64 gives Guid.Empty.
            if (UInt64.TryParse(RegisterDeviceData.SerialNumber.DeviceSerialNo, out var serialNo))
            {
                var deviceId = BitConverter.GetBytes(serialNo);
                var id = new byte[16];
                Buffer.BlockCopy(deviceId, 0, id, 0, deviceId.Length);
                returnId = new Guid(id);
            }
            return returnId;
        }

        public BluetoothDevice.Interfaces.IDevice Device { get; set; }
        public IRegisterDeviceData RegisterDeviceData { get; private set; }
        public string RegistrationKey => RegisterDeviceData.RegistrationKey;


        public Guid RegisterDeviceId => _deviceId;

        public CustomerID CustomerID { get; private set; }
    }
}
