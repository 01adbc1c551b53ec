using SAL.BlueConnect.API.Devices.Info.DeviceData.DeviceService.Products;
using UTIL.Extensions;

namespace SAL.BlueConnect.API.Devices.Info.DeviceData.DeviceService
{
    /// <summary>
    /// Base class for the product specific data of a Bluetooth service.
    /// </summary>
	public abstract class ServiceProduct
    {
        private byte[] _data;
        public byte[] Data
        {
            get
            {
                return _data;
            }
        }

        /// <summary>
        /// Stored for subclasses; the shown code never reads it.
        /// </summary>
        protected byte _deviceClass = 0;

        /// <summary>
        /// Relais 1 des Door-Antriebs ist gesetzt.
        /// </summary>
        public bool Relais1Open { get; protected set; }

        /// <summary>
        /// Relais 2 des Door-Antriebs ist gesetzt.
        /// </summary>
        public bool Relais2Open { get; protected set; }

        /// <summary>
        /// Gate ist in Bewegung.
        /// </summary>
        public bool InAction { get; protected set; }

        /// <summary>
        /// Zeitfenster-Funktion ist aktiv.
        /// </summary>
        public bool OpeningTime { get; protected set; }

        /// <summary>
        /// Warnmelder-Funktion ist aktiv.
        /// </summary>
        public bool WarningTime { get; protected set; }

        /// <summary>
        /// Notbetrieb ist aktiv.
        /// </summary>
        public bool EmergencyMode { get; protected set; }

        /// <summary>
        /// Batterie ist schwach.
        /// </summary>
        public bool LowBatteryState { get; protected set; }

        /// <summary>
        /// Locking element state
        /// </summary>
        public LockingElementState LockingElementState { get; protected set; }

        /// <summary>
        /// Is a controll teached?
        /// </summary>
        public bool TeachedControl { get; protected set; }

        /// <summary>
        /// Aktiv during vacation.
        /// </summary>
        public bool VacationMode { get; protected set; }

        /// <summary>
        /// Error state of the device.
        /// </summary>
        public ErrorState Error { get; protected set; }

        /// <summary>
        /// Position state of the gate.
        /// </summary>
        public PositionState PositionState { get; protected set; }

        /// <summary>
        /// Engine class and type.
        /// </summary>
        public EngineType DeviceEngine { get; protected set; }

        /// <summary>
        /// The openness of the gate in per cent resolution 0,5.
        /// </summary>
        public float OpeningProgressState { get; protected set; }

        /// <summary>
        /// If maintenance is required.
        /// </summary>
        public bool MaintenanceRequired { get; protected set; }

        /// <summary>
        /// If alert contact is operated.
        /// </summary>
        public bool AlertContact { get; protected set; }

        /// <summary>
        /// If the light is on (devices with a light output, e.g. SilentDrive).
        /// </summary>
        public bool LightOn { get; protected set; }

        /// <summary>
        /// Charge state of the emergency battery (devices with one, e.g. SilentDrive).
        /// </summary>
        public BatteryState BatteryState { get; protected set; }

        /// <summary>
        /// ServiceProduct
        /// </summary>
        /// <param name="deviceClass">device class of the device</param>
        /// <param name="data">input device data</param>
        public ServiceProduct(byte deviceClass, byte[] data)
        {
            _data = data;
            _deviceClass = deviceClass;
        }

        internal abstract EngineType.EngineClass EngineClass { get; }

        /// <summary>
        /// Parses the common data and hands the rest to the product specific parsing.
        /// </summary>
        /// <param name="data"></param>
        protected virtual void ParseData(byte[] data)
        {
            // Fewer than 9 bytes leaves every property at its default, including a null Error and
            // DeviceEngine.
            if (data.Length < 9)
            {
                return;
            }

            var temp = data[0];
            // Byte 0 is the status byte; bits 7 and 8 carry motion and time window.
            InAction = DeviceData.GetBitFromByte(temp, 7);
            OpeningTime = DeviceData.GetBitFromByte(temp, 8);

            temp = data[1];
            WarningTime = DeviceData.GetBitFromByte(temp, 1);
            EmergencyMode = DeviceData.GetBitFromByte(temp, 2);
            LowBatteryState = DeviceData.GetBitFromByte(temp, 3);
            // Three bits starting at bit 4 of byte 1 give a locking state from 0 to 7.
            LockingElementState = (LockingElementState)((byte)temp.GetNumberFromShiftOperation(4, 3, 3));
            // The bit is inverted: a cleared bit 7 means a control is taught.
            TeachedControl = !DeviceData.GetBitFromByte(temp, 7);
            VacationMode = DeviceData.GetBitFromByte(temp, 8);

            // Bytes 2 and 3 are the error pair, so product-specific fields start at byte 4.
            Error = new ErrorState(data, 2);

            // Runs last so product parsers may rely on the common fields already being set.
            ParseDeviceDependentData(data);
        }

        /// <summary>
        /// In this method the whole deviceDependant Bit stuff will be handed over
        /// for exact data resolution in the specific products
        /// </summary>
        /// <param name="data"></param>
        protected abstract void ParseDeviceDependentData(byte[] data);

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return
            // part 1 basic stuff
               "\nInAction =\"" + InAction +
               "\",\nOpeningTime=\"" + OpeningTime +
               "\",\nWarningTime=\"" + WarningTime + "\"," +
            // part 2
               "\nLockingElementState=\"" + LockingElementState +
               "\",\nTeachedControl=\"" + TeachedControl +
               "\",\nVacationMode=\"" + VacationMode + "\",\n" +
            // part3 (Device stuff)
                "" + Error +
                ",\nGatePositionState=\"" + PositionState +
                "\",\nGateOpeningProgress=\"" + OpeningProgressState.ToString("F1") +
                "\",\nDeviceEngine=\"" + DeviceEngine?.DeviceEngine +
                "\",\nMaintenanceRequired=\"" + MaintenanceRequired +
                "\", " +
             // part 4
                "\nAlertContact=\"" + AlertContact + "\"";
        }
    }
}
