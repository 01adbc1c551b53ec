/*
 * Parses dock leveller advertisement bytes on top of the ST560 BlueControl layout. The override
 * first lets the base read data[4] to data[7], then, for arrays of at least nine bytes, reads the
 * leveller fields from data[0] to data[6] and overwrites DeviceEngine and MaintenanceRequired from
 * other offsets.
 */
using UTIL.Extensions;

namespace SAL.BlueConnect.API.Devices.Info.DeviceData.DeviceService.Products
{
    internal sealed class ST560DockLevellerBlueControlAdvertisementService : ST560BlueControlAdvertisementService
    {
        public ST560DockLevellerBlueControlAdvertisementService(byte deviceClass, byte[] data) : base(deviceClass, data)
        {
            ParseDeviceDependentData(data);
        }

        public bool HydraulicActive { get; protected set; }

        public bool RestartLockActive { get; protected set; }

        public bool EnergySaveModeActive { get; protected set; }

        public HydraulicFaultCondition HydraulicFaultCondition { get; protected set; }

        public LoadingPosition LoadingPosition { get; protected set; }

        public sbyte PlatformAngle { get; protected set; }

        internal override EngineType.EngineClass EngineClass => EngineType.EngineClass.INDUSTRIE;


        protected override void ParseDeviceDependentData(byte[] data)
        {
            // The base read needs data[7], so arrays shorter than eight bytes throw here before
            // the length check below.
            base.ParseDeviceDependentData(data);

            // Shorter arrays keep only what the base parse set; the leveller properties stay at
            // their defaults.
            if (data.Length < 9)
                return;

            byte tmpValue = data[0];
            HydraulicActive = DeviceData.GetBitFromByte(tmpValue, 7);

            tmpValue = data[1];
            RestartLockActive = DeviceData.GetBitFromByte(tmpValue, 1);
            EnergySaveModeActive = DeviceData.GetBitFromByte(tmpValue, 2);
            // The flags in data[1] come from single bits via GetBitFromByte, while the fault
            // condition is a multi-bit field from GetNumberFromShiftOperation cast to the enum.
            HydraulicFaultCondition = (HydraulicFaultCondition)(byte)tmpValue.GetNumberFromShiftOperation(4, 3, 3);
            TeachedControl = DeviceData.GetBitFromByte(tmpValue, 7);

            Error = new ErrorState(data, 2);

            tmpValue = data[4];
            // data[4] carries both loading position and engine type, so the engine the base built
            // from the whole byte is replaced by the part GetNumberFromShiftOperation extracts.
            LoadingPosition = (LoadingPosition)(byte)tmpValue.GetNumberFromShiftOperation(1, 4, 0);
            DeviceEngine = new EngineType(EngineClass, (byte)tmpValue.GetNumberFromShiftOperation(5, 4, 4));

            tmpValue = data[5];
            // Reinterprets the byte as signed, so 0xF6 (246) gives -10.
            PlatformAngle = (sbyte)tmpValue;

            tmpValue = data[6];
            // Replaces the value the base read from data[7].
            MaintenanceRequired = DeviceData.GetBitFromByte(tmpValue, 1);
        }

        public override string ToString()
        {
            return string.Format("\nInAction =\"{0}\",\nOpeningTime=\"{1}\",\nWarningTime=\"{2}\",", InAction,
                                 OpeningTime, WarningTime) +
                    string.Format(
                        "\nLockingElementState=\"{0}\",\nTeachedControl=\"{1}\",\nVacationMode=\"{2}\",\nEnergySaveModeActive=\"{3}\",\n",
                        LockingElementState, TeachedControl, VacationMode, EnergySaveModeActive) +
                    string.Format("{0}", Error) +
                    string.Format(",\nDeviceEngine=\"{0}\",\nMaintenanceRequired=\"{1}\",\n", DeviceEngine.DeviceEngine,
                                  MaintenanceRequired) +
                    string.Format("HydraulicActive=\"{0}\",\nRestartLockActive=\"{1}\",\nHydraulicFaultCondition=\"{2}\",\n",
                        HydraulicActive, RestartLockActive, HydraulicFaultCondition) +
                    string.Format("LoadingPosition=\"{0}\",\nPlaformAngle=\"{1}\"", LoadingPosition, PlatformAngle);

        }
    }
}
