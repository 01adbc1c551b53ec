namespace SAL.BlueConnect.API.Devices.BluetoothDevice
{
    /// <summary>
    /// A device known only by its serial number, never found nor connected; its service tells
    /// what a device of that product grants.
    /// </summary>
    internal class SerialNoDevice
    {
        public SerialNoDevice(SerialNumber serialNumber)
        {
            BluetoothService = new TelnoTraService(serialNumber);
        }

        public TelnoTraService BluetoothService { get; }
    }
}
