/*
 * Holds an appliance's diagnostics data set: counters, timestamps, lists of diagnostic items and
 * the settings read from it. Every member but DeviceProperties is a plain stored value.
 * DeviceProperties is computed from Settings and kept out of JSON, so only Settings is stored.
 */
using System;
using System.Collections.Generic;
using AmplitudeLibrary.Api;

namespace Torvitec.App.Core.Models.DiagnosticModels
{
    /// <summary>
    /// The stored form of a diagnostics data set, as an appliance keeps it in its user
    /// configuration.
    /// </summary>
    public class DiagnosticsDataSetModel
    {
        public DateTime LastDataRequest { get; set; }

        public DateTime Comissioning { get; set; }

        public uint OperatingHours { get; set; }

        public uint DoorCyclesTotal { get; set; }

        public uint IncompleteDoorCycles { get; set; }

        public uint CompleteDoorCycles { get; set; }

        public uint FactoryResetCounter { get; set; }

        public DateTime LastFactoryReset { get; set; }

        /// <summary>
        /// The item lists are typed as BaseDiagnosticsDataItemModel, so the type names declared on
        /// that base decide which derived item each stored entry is read back as.
        /// </summary>
        public IList<BaseDiagnosticsDataItemModel> Errors { get; set; }

        public IList<BaseDiagnosticsDataItemModel> ServiceData { get; set; }

        public IList<BaseDiagnosticsDataItemModel> DiagnosticsDataServiceIndicators { get; set; }

        /// <summary>
        /// Keyed by the byte that the menu concept calls the menu group, with the values read for
        /// that group.
        /// </summary>
        public SortedDictionary<byte, SortedSet<short>> Settings { get; set; }

        public List<BaseDiagnosticsDataItemModel> LastLearningTrips { get; set; }

        public EngineType EngineType { get; set; }

        public uint PowerOnCounter { get; set; }

        public uint OperatingHoursSinceMaintenance { get; set; }

        public uint MaintenanceCounter { get; set; }

        public uint CompleteDoorCyclesSinceMaintenance { get; set; }

        public uint IncompleteDoorCyclesSinceMaintenance { get; set; }

        public DateTime InitialStartupTimeStamp { get; set; }

        public DateTime FactoryResetTimeStamp { get; set; }

        public uint CounterDriveInstructions { get; set; }

        public uint CounterReverseDrives { get; set; }

        public uint EngineRuntime { get; set; }

        public uint EngineRuntimeSinceMaintenance { get; set; }

        /// <summary>
        /// The read settings as the menu concept takes them.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public SAL.BlueConnect.API.DeviceProperties DeviceProperties
        {
            get
            {
                var properties = new SAL.BlueConnect.API.DeviceProperties();
                // A null Settings gives empty properties instead of an exception; otherwise each
                // entry is put in under the same key.
                foreach (var setting in Settings ?? new SortedDictionary<byte, SortedSet<short>>())
                {
                    properties[setting.Key] = setting.Value;
                }

                return properties;
            }
        }
    }
}
