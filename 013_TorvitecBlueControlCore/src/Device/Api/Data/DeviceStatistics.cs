/*
 * Immutable bag of device statistics: door cycle counts, operating hours, two running times and
 * several counters kept as strings exactly as passed in, with no checks or conversion.
 */
using System;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.Overview;

namespace Torvitec.BlueControl.Core.Device.Api.Data
{
    public class DeviceStatistics
    {
        /// <summary>
        /// Complete cycles come before incomplete ones here, the reverse of
        /// ControlOverviewInformation; both have the same type, so swapped arguments compile and
        /// silently mix up the counts.
        /// </summary>
        public DeviceStatistics(DoorOperatingCyclesInformation completeDoorOperatingCylces, DoorOperatingCyclesInformation incompleteDoorOperatingCycles, OperatingHoursInformation operatingHours, TimeSpan runningTime, TimeSpan runningTimeSinceMaintenance, string powerOnCount, string reLearningTripForce, string reLearningTripPosition, string counterDriveInstructions, string counterReverseDrives)
        {
            CompleteDoorCycles = completeDoorOperatingCylces;
            IncompleteDoorCycles = incompleteDoorOperatingCycles;
            OperatingHours = operatingHours;
            RunningTime = runningTime;
            RunningTimeSinceMaintenance = runningTimeSinceMaintenance;
            PowerOnCount = powerOnCount;
            ReLearningTripForce = reLearningTripForce;
            ReLearningTripPosition = reLearningTripPosition;
            CounterDriveInstructions = counterDriveInstructions;
            CounterReverseDrives = counterReverseDrives;
        }

        public DoorOperatingCyclesInformation CompleteDoorCycles { get; }
        public DoorOperatingCyclesInformation IncompleteDoorCycles { get; }
        public OperatingHoursInformation OperatingHours { get; }
        public TimeSpan RunningTime { get; }
        public TimeSpan RunningTimeSinceMaintenance { get; }
        /// <summary>
        /// These counter strings are stored as given and may be null, since the constructor does
        /// not check them.
        /// </summary>
        public string PowerOnCount { get; }
        public string ReLearningTripForce { get; }
        public string ReLearningTripPosition { get; }
        public string CounterDriveInstructions { get; }
        public string CounterReverseDrives { get; }
    }
}
