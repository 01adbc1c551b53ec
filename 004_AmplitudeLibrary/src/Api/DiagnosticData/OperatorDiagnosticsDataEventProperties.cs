/*
 * Snapshot of an operator's counters, timestamps and software versions, sent on its own by
 * SendOperatorDiagnosticDataEventAsync as an "OperatorDiagnosticData" event. Through its two
 * interfaces it carries both the operator identity and the engine type. The counters are uint, so
 * they cannot hold negative values, and any DateTime left unset stays at DateTime.MinValue.
 */
namespace AmplitudeLibrary.Api.DiagnosticData
{
    public class OperatorDiagnosticsDataEventProperties : EventProperties, IOperatorEventProperties, IOperatorEngineEventProperties
    {
        public string SerialNumber { get; set; }
        public ProductType Type { get; set; }
        public string DeviceClass { get; set; }
        public DeviceClassType DeviceClassType { get; set; }
        /// <summary>
        /// Stored as a DateTime, not as AsUtcTimeStamp seconds.
        /// </summary>
        public DateTime Comissioning { get; set; }
        public uint OperatingHours { get; set; }
        public uint DoorCyclesTotal { get; set; }
        public uint IncompleteDoorCycles { get; set; }
        public uint CompleteDoorCycles { get; set; }
        public uint FactoryResetCounter { get; set; }
        public DateTime LastFactoryReset { get; set; }
        public uint PowerOnCounter { get; set; }
        /// <summary>
        /// The SinceMaintenance counters sit beside their totals, and nothing here keeps them at or
        /// below those totals.
        /// </summary>
        public uint OperatingHoursSinceMaintenance { get; set; }
        public uint MaintenanceCounter { get; set; }
        public uint CompleteDoorCyclesSinceMaintenance { get; set; }
        public uint InCompleteDoorCyclesSinceMaintenance { get; set; }
        public DateTime InitialStartupTimeStamp { get; set; }
        public DateTime FactoryResetTimeStamp { get; set; }
        public uint ReLearningTripForceDoorCycyles { get; set; }
        public uint ReLearningTripPositionDoorCycyles { get; set; }
        public DateTime ReLearningTripForceTimeStamp { get; set; }
        public DateTime ReLearningTripPositionTimeStamp { get; set; }
        public uint CounterDriveInstructions { get; set; }
        public uint CounterReverseDrives { get; set; }
        public uint EngineRuntime { get; set; }
        public uint EngineRuntimeSinceMaintenance { get; set; }
        public string SoftwareVersionControlUnit { get; set; }
        public string SoftwareVersionDisplay { get; set; }
        /// <summary>
        /// Left unset, this reads UNDEFINIERT, the enum's zero value.
        /// </summary>
        public EngineType EngineType { get; set; }

        public OperatorDiagnosticsDataEventProperties()
        {
        }
    }
}
