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

        public IList<BaseDiagnosticsDataItemModel> Errors { get; set; }

        public IList<BaseDiagnosticsDataItemModel> ServiceData { get; set; }

        public IList<BaseDiagnosticsDataItemModel> DiagnosticsDataServiceIndicators { get; set; }

        public SortedDictionary<byte, SortedSet<short>> Settings { get; set; }

        public List<BaseDiagnosticsDataItemModel> LastLearningTrips { get; set; }

        public EngineType EngineType { get; set; }
    }
}
