using SAL.BlueConnect.API.Devices.BluetoothDevice;
using SAL.BlueConnect.API.Devices.Info;

namespace SAL.BlueConnect.API.Devices.Register
{
    /// <summary>
    /// Interface for all data given from an QR-code in GateData format for device registration
    /// </summary>
    public interface IRegisterDeviceData
    {
        /// <summary>
        /// Data read from a QR code. Every member is read-only, so values can only come from the
        /// implementation, for example through ParseDeviceData.
        /// </summary>
        SerialNumber SerialNumber { get; }

        /// <summary>
        /// The product class is carried as a hex string, not as a number.
        /// </summary>
        string DeviceProductClassInHex { get; }

        string RegistrationKey { get; }

        /// <summary>
        /// Parses the data from a qr-code in string format char by char in grouped strings
        /// </summary>
        /// <param name="data">data from qr-code</param>
        void ParseDeviceData(string data);
        CustomerID CustomerID { get; }
    }
}
