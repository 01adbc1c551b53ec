using System;
using System.Text.Json.Serialization;

using Torvitec.App.Core.Models.DiagnosticModels;
using Torvitec.Core;

using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;
namespace Torvitec.App.Core.DiagnosticModels
{
    /// <summary>
    /// List row for one service counter. It shows "&lt;ServiceType&gt;: &lt;Value&gt;" as the main
    /// text.
    /// </summary>
    [JsonDerivedType(typeof(DiagnosticsServiceDataItemModel), nameof(DiagnosticsServiceDataItemModel))]
    public class DiagnosticsServiceDataItemModel : BaseDiagnosticsDataItemModel
    {
        private DiagnosticsDataRepresentationType _diagnosticsDataRepresentationType;

        private string _mainText;
        private string _discriptionText;

        public ServiceType ServiceType { get; set; }

        public uint Value { get; set; }

        /// <summary>
        /// Written and read back with the row, which rebuilds its description from it.
        /// </summary>
        public DateTime Timestamp { get; set; }


        // JsonConstructor for Serializer
        [JsonConstructor]
        public DiagnosticsServiceDataItemModel(ServiceType serviceType, uint value, DiagnosticsDataType diagnosticsDataType, DiagnosticsDataRepresentationType diagnosticsDataRepresentationType, DateTime timestamp)
            : base(diagnosticsDataType)
        {
            ServiceType = serviceType;
            Value = value;
            Timestamp = timestamp;
            // Example: a service type whose name is X with value 42 gives "X: 42". The description
            // is the long date of the timestamp, as for a row read from the device.
            _mainText = serviceType.ToString() + ": " + value.ToString();
            _discriptionText = timestamp.ToLongDateString();
            _diagnosticsDataRepresentationType = diagnosticsDataRepresentationType;
        }

        // Constructor as substitution for raw record derived from DeviceApi
        public DiagnosticsServiceDataItemModel(IServiceData serviceData)
            : base(DiagnosticsDataType.ServiceData)
        {
            // Transfer Service Data
            ServiceType = serviceData.ServiceType;
            Value = serviceData.Value;
            Timestamp = serviceData.Timestamp;

            // Note: Definition of MainText
            _mainText = serviceData.ServiceType.ToString() + ": " + serviceData.Value.ToString();
            // Uses the long date pattern of the current culture, so the time of day is dropped
            // from the row.
            _discriptionText = serviceData.Timestamp.ToLongDateString();

            // Note: Definition of DiagnosticsDataRepresentationType -> Icon printed directly within TableView
            _diagnosticsDataRepresentationType = DiagnosticsDataRepresentationType.Info;
        }

        // Constructor for dynamic creation of Diagnostics Data Items
        public DiagnosticsServiceDataItemModel(string mainText, string discriptionText, DiagnosticsDataRepresentationType diagnosticsDataRepresentationType)
        : base(DiagnosticsDataType.ServiceData)
        {
            // Both texts must be non-empty. This path leaves ServiceType, Value and Timestamp at
            // their defaults.
            Guard.NotEmpty(mainText, "Primary String could not be empty.");
            Guard.NotEmpty(discriptionText, "Secondary String could not be empty.");

            // Description of Part a Log entry
            Guard.NotNull(diagnosticsDataRepresentationType, "Icon could not be empty.");

            _mainText = mainText;
            _discriptionText = discriptionText;

            // Log Entry Icon
            _diagnosticsDataRepresentationType = diagnosticsDataRepresentationType;
        }

        #region Derived

        // Represents Main Text in TableView
        [JsonIgnore]
        public override string MainText
        {
            get
            {
                return _mainText;
            }
        }

        // Represents Description Text in TableView
        [JsonIgnore]
        public override string DiscriptionText
        {
            get
            {
                return _discriptionText;
            }
        }

        #endregion

        #region Accessors
        /// <summary>
        /// These accessors return the same values as the properties.
        /// </summary>
        public ServiceType GetServiceType()
        {
            return ServiceType;
        }

        public uint GetServiceDataValue()
        {
            return Value;
        }

        public DateTime GetTimestamp()
        {
            return Timestamp;
        }
        #endregion
    }
}
