/*
 * Wraps service counters and service error records from a device as diagnostics list items, each
 * exposing a main text and a description text. Each class can be built from the device interface,
 * from its serialized fields through the JSON constructor, or from ready-made texts. Only fields
 * marked with JsonProperty are serialized. On deserialization the JSON constructor receives them
 * and rebuilds the display texts, and for errors the group codes are looked up again in the shared
 * error message manager.
 */
using System;
using Torvitec.App.Core.Models.DiagnosticModels;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;

namespace Torvitec.BleApp.Core.Models
{
    public class DiagnosticsServiceDataItemModel : BaseDiagnosticsDataItemModel
    {
        /// <summary>
        /// Private fields are serialized under these lowercase names, and the JSON constructor's
        /// parameters match them by name, ignoring case.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("servicetype")]
        ServiceType _serviceType;
        [Newtonsoft.Json.JsonProperty("value")]
        uint _value;
        [Newtonsoft.Json.JsonProperty("timestamp")]
        DateTime _timestamp;
        DiagnosticsDataRepresentationType _diagnosticsDataRepresentationType;
        string _mainText;
        string _discriptionText;

        public override string MainText => _mainText;
        public override string DiscriptionText => _discriptionText;

        public DiagnosticsServiceDataItemModel(IServiceData serviceData) : base(DiagnosticsDataType.SERVICE_DATA)
        {
            _serviceType = serviceData.ServiceType;
            _value = serviceData.Value;
            _timestamp = serviceData.Timestamp;
            // For example, a value of 1200 yields "<service type name>: 1200". The date below
            // comes from ToLongDateString, so its wording follows the current culture.
            _mainText = serviceData.ServiceType.ToString() + ": " + serviceData.Value.ToString();
            _discriptionText = serviceData.Timestamp.ToLongDateString();
            _diagnosticsDataRepresentationType = DiagnosticsDataRepresentationType.INFO;
        }

        /// <summary>
        /// Used by Newtonsoft.Json when reading the fields back, and builds the same texts as the
        /// interface-based constructor.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public DiagnosticsServiceDataItemModel(ServiceType serviceType, uint value, DateTime timestamp) : base(DiagnosticsDataType.SERVICE_DATA)
        {
            _serviceType = serviceType;
            _value = value;
            _timestamp = timestamp;
            _mainText = serviceType.ToString() + ": " + value.ToString();
            _discriptionText = timestamp.ToLongDateString();
            _diagnosticsDataRepresentationType = DiagnosticsDataRepresentationType.INFO;
        }

        /// <summary>
        /// Builds fixed text rows. Service type, value and timestamp keep their default values, so
        /// the getters below return those defaults.
        /// </summary>
        public DiagnosticsServiceDataItemModel(string mainText, string discriptionText, DiagnosticsDataRepresentationType diagnosticsDataRepresentationType) : base(DiagnosticsDataType.SERVICE_DATA)
        {
            Torvitec.Core.Guard.NotEmpty(mainText, "Primary String could not be empty.");
            Torvitec.Core.Guard.NotEmpty(discriptionText, "Secondary String could not be empty.");
            Torvitec.Core.Guard.NotNull(diagnosticsDataRepresentationType, "Icon could not be empty.");
            _mainText = mainText;
            _discriptionText = discriptionText;
            _diagnosticsDataRepresentationType = diagnosticsDataRepresentationType;
        }

        public ServiceType GetServiceType()
        {
            return _serviceType;
        }

        public uint GetServiceDataValue()
        {
            return _value;
        }

        public DateTime GetTimestamp()
        {
            return _timestamp;
        }
    }

    public class DiagnosticsServiceErrorDataItemModel : BaseDiagnosticsDataItemModel
    {
        [Newtonsoft.Json.JsonProperty("mainerrorgroup")]
        byte _mainErrorGroup;
        [Newtonsoft.Json.JsonProperty("suberrorgroup")]
        byte _subErrorGroup;
        [Newtonsoft.Json.JsonProperty("timestamp")]
        DateTime _timestamp;
        DiagnosticsDataRepresentationType _diagnosticsDataRepresentationType;
        string _mainText;
        string _discriptionText;
        /// <summary>
        /// Set only by the two code-based constructors. The text constructor leaves it unset and
        /// relies on _mainText instead.
        /// </summary>
        DeviceError _error;
        /// <summary>
        /// True only when the text constructor got an empty description, which forces an empty
        /// DiscriptionText instead of the timestamp fallback.
        /// </summary>
        bool _missingDiscriptionText;

        [Newtonsoft.Json.JsonIgnore]
        public override string MainText
        {
            get
            {
                // A non-null _mainText means the text constructor was used; otherwise the text is
                // built from the looked-up error.
                if (_mainText != null) {
                    return _mainText;
                } else {
                    // An empty sub group text gives just the main group text; otherwise the result
                    // reads "Main: Sub".
                    if (_error.SubGroupText == String.Empty) {
                        return _error.MainGroupText;
                    } else {
                        return _error.MainGroupText + ": " + _error.SubGroupText;
                    }
                }
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public override string DiscriptionText
        {
            get
            {
                // The checks run in order: the empty flag wins, then an explicit description, then
                // the timestamp in its default format. A null description from the text
                // constructor therefore shows the default DateTime.
                if (!_missingDiscriptionText) {
                    if (_discriptionText != null) {
                        return _discriptionText;
                    }
                    return _timestamp.ToString();
                } else {
                    return String.Empty;
                }
            }
        }

        /// <summary>
        /// Computed members are excluded, so only the group bytes and timestamp are written to
        /// JSON.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public byte MainErrorGroup => _mainErrorGroup;
        [Newtonsoft.Json.JsonIgnore]
        public byte SubErrorGroup => _subErrorGroup;
        [Newtonsoft.Json.JsonIgnore]
        public DateTime TimeStamp => _timestamp;
        public override DiagnosticsDataRepresentationType DiagnosticsDataRepresentationType => _diagnosticsDataRepresentationType;


        public DiagnosticsServiceErrorDataItemModel(IServiceErrorData serviceErrorData) : base(DiagnosticsDataType.ERRORS)
        {
            _subErrorGroup = serviceErrorData.SubGroup;
            _mainErrorGroup = serviceErrorData.MainGroup;
            _timestamp = serviceErrorData.Timestamp;
            // The display text is resolved once here from the two codes, not on each MainText
            // read.
            _error = DiagnosticDataServiceErrorMessageManager.SharedSupraMaticErrorMessageManager.GetSupraMatic4ErrorFromErrorCodes(serviceErrorData.MainGroup, serviceErrorData.SubGroup);
            _diagnosticsDataRepresentationType = DiagnosticsDataRepresentationType.ERROR;
        }

        /// <summary>
        /// Called by Newtonsoft.Json with the deserialized fields. It repeats the lookup so a
        /// restored item shows the same text.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public DiagnosticsServiceErrorDataItemModel(byte mainErrorGroup, byte subErrorGroup, DateTime timestamp) : base(DiagnosticsDataType.ERRORS)
        {
            _subErrorGroup = subErrorGroup;
            _mainErrorGroup = mainErrorGroup;
            _timestamp = timestamp;
            _error = DiagnosticDataServiceErrorMessageManager.SharedSupraMaticErrorMessageManager.GetSupraMatic4ErrorFromErrorCodes(mainErrorGroup, subErrorGroup);
            _diagnosticsDataRepresentationType = DiagnosticsDataRepresentationType.ERROR;

        }

        public DiagnosticsServiceErrorDataItemModel(string mainText, string discriptionText, DiagnosticsDataRepresentationType diagnosticsDataRepresentationType) : base(DiagnosticsDataType.ERRORS)
        {
            Torvitec.Core.Guard.NotEmpty(mainText, "Primary String could not be empty.");
            Torvitec.Core.Guard.NotNull(diagnosticsDataRepresentationType, "Icon could not be empty.");
            _mainText = mainText;
            // Only an exact empty string sets the flag; the guard above already requires mainText
            // to be non-empty.
            if (discriptionText == String.Empty) {
                _missingDiscriptionText = true;
            } else {
                _discriptionText = discriptionText;
            }
            _diagnosticsDataRepresentationType = diagnosticsDataRepresentationType;
        }
    }
}
