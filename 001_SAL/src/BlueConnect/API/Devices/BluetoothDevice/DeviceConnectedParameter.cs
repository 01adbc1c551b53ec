/*
 * Immutable record of what a connected device reports: engine type, last service mode and the
 * software versions of control unit and display, all set once in the constructor.
 */
namespace SAL.BlueConnect.API.Devices.BluetoothDevice
{
    public class DeviceConnectedParameter
    {
        public EngineType EngineType { get; }

        public ServiceMode ServiceMode { get; }

        public string SoftwarVersionControlUnit { get; }

        public string SoftwareVersionDisplay { get; }

        public DeviceConnectedParameter(EngineType engineType, ServiceMode serviceMode, string softwareVersionControlUnit, string softwareVersionDisplay)
        {
            this.EngineType = engineType;
            this.ServiceMode = serviceMode;
            this.SoftwarVersionControlUnit = softwareVersionControlUnit;
            this.SoftwareVersionDisplay = softwareVersionDisplay;
        }

        public override string ToString()
        {
            // Builds German-labelled lines separated by \n, taking the engine from
            // EngineType.DeviceEngine and the mode from ServiceMode's own ToString.
            string retValue = "Antriebstyp: " + EngineType.DeviceEngine.ToString() + "\nLetzter Modus: " + ServiceMode.ToString();
            retValue += "\nSoftwareVersion Steuerung: " + this.SoftwarVersionControlUnit + "\nSoftwareversion Display: " + this.SoftwareVersionDisplay;
            return retValue;
        }
    }
}
