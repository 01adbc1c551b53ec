namespace SAL.BlueConnect.API.Devices.BluetoothDevice
{
    /// <summary>
    /// A device known only by its serial number, never found nor connected; its service tells
    /// what a device of that product grants.
    /// </summary>
    public class SerialNoDevice : Device
    {
        public static new readonly SerialNoDevice Empty = new SerialNoDevice(SerialNumber.Empty);

        public SerialNoDevice(SerialNumber serialNumber) : base(new TelnoTraService(serialNumber))
        {
        }

        public new TelnoTraService BluetoothService => (TelnoTraService)base.BluetoothService;
    }
}
