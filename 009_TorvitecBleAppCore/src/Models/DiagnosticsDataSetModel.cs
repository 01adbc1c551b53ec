namespace Torvitec.BleApp.Core.Models
{
    using Torvitec.BleApp.Core.Models.Settings.Devices;
    using Newtonsoft.Json;
    using SAL.BlueConnect.API.Models;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Data set for the diagnostics data and its state representation which updates
    /// and request the newest information
    /// </summary>
    public class DiagnosticsDataSetModel
    {
        /// <summary>
        /// Gets or sets the last data request.
        /// </summary>
        [JsonProperty("lastdatarequest")]
        public DateTime LastDataRequest { get; set; }

        /// <summary>
        /// Gets or sets the comissioning date.
        /// </summary>
        [JsonProperty("comissioning")]
        public DateTime Comissioning { get; set; }

        /// <summary>
        /// Gets or sets the operating hours.
        /// </summary>
        [JsonProperty("operatinghours")]
        public uint OperatingHours { get; set; }

        /// <summary>
        /// Gets or sets the door cycles total.
        /// </summary>
        [JsonProperty("doorcyclestotal")]
        public uint DoorCyclesTotal { get; set; }

        /// <summary>
        /// Gets or sets the incomplete door cycles.
        /// </summary>
        [JsonProperty("incompletedoorcycles")]
        public uint IncompleteDoorCycles { get; set; }

        /// <summary>
        /// Gets or sets the complete door cycles.
        /// </summary>
        [JsonProperty("completedoorcycles")]
        public uint CompleteDoorCycles { get; set; }

        /// <summary>
        /// Gets or sets the factory reset counter.
        /// </summary>
        [JsonProperty("factoryresetcounter")]
        public uint FactoryResetCounter { get; set; }

        /// <summary>
        /// Gets or sets the last factory reset.
        /// </summary>
        [JsonProperty("lastfactoryreset")]
        public DateTime LastFactoryReset { get; set; }

        /// <summary>
        /// Gets or sets the errors.
        /// </summary>
        [JsonProperty("errors")]
        public List<BaseDiagnosticsDataItemModel> Errors { get; set; }

        /// <summary>
        /// Gets or sets the service data.
        /// </summary>
        [JsonProperty("servicedata")]
        public List<BaseDiagnosticsDataItemModel> ServiceData { get; set; }

        /// <summary>
        /// Gets or sets the diagnostics data hints.
        /// </summary>
        [JsonProperty("diagnosticsdatahints")]
        public List<BaseDiagnosticsDataItemModel> DiagnosticsDataHints { get; set; }

        /// <summary>
        /// Gets or sets the settings
        /// </summary>
        [JsonProperty("settings")]
        public SortedDictionary<byte, SortedSet<short>> Settings { get; set; }

        /// <summary>
        /// Gets or sets the last learning trips
        /// </summary>
        [JsonProperty("lastlearningtrips")]
        public List<BaseDiagnosticsDataItemModel> LastLearningTrips { get; set; }
    }
}
