/*
 * Represents one learning trip as a diagnostics list item. It comes either from door-cycle and
 * timestamp values with a trip type, or from fixed main and description texts with an icon type.
 * Json.NET stores only the three annotated fields. The JsonConstructor parameter names match those
 * JSON names, so deserialising rebuilds a value-based item. When no text was given, the display
 * text is built from the stored values.
 */
using Torvitec.App.Core.Models.DiagnosticModels;
using Torvitec.Core;
using System;
using Newtonsoft.Json;

namespace Torvitec.BleApp.Core.Models
{
    public class DiagnosticsLearningTripItemModel : BaseDiagnosticsDataItemModel
    {
        #region PrivateAttributes
        /// <summary>
        /// The JSON names correspond to the JsonConstructor parameters learningTripType, cycleValue
        /// and timeValue. Json.NET matches these case-insensitively when it deserialises.
        /// </summary>
        [JsonProperty("learningtriptype")]
        private LearningTripType _learningTripType;
        [JsonProperty("cyclevalue")]
        private uint _doorcyclesAtLearningTrip;
        [JsonProperty("timevalue")]
        private DateTime _timeStampAtLearningTrip = DateTime.MinValue;
        private DiagnosticsDataRepresentationType _diagnosticsDataRepresentationType;
        private string _mainText;
        private string _discriptionText;
        #endregion

        #region PublicProperties
        [JsonIgnore]
        public override string MainText
        {
            get
            {
                // Explicit text from the second constructor takes priority. Otherwise FORCE
                // selects the force label, and any other trip type selects the track label.
                if (_mainText != null)
                {
                    return _mainText;
                }
                if (_learningTripType == LearningTripType.FORCE)
                {
                    return Strings.DiagnosticsLastLearningtripForce;
                }
                else
                {
                    return Strings.DiagnosticsLastLearningtripTrack;
                }
            }
        }
        [JsonIgnore]
        public override string DiscriptionText
        {
            get
            {
                if (_discriptionText != null)
                {
                    return _discriptionText;
                }
                // Builds "<time label>: <timestamp>, <cycles label>: <count>". The timestamp uses
                // the current culture's general short date/time "g" pattern.
                return Strings.DiagnosticsTime + ": " + TimeStampAtLearninigTrip.ToString("g") + ", "
                    + Strings.DiagnosticsCycles + ": " + DoorcyclesAtLearninigTrip.ToString();
            }
        }
        [JsonIgnore]
        public override DiagnosticsDataRepresentationType DiagnosticsDataRepresentationType
        {
            get
            {
                return _diagnosticsDataRepresentationType;
            }
        }
        [JsonIgnore]
        public uint DoorcyclesAtLearninigTrip { get => _doorcyclesAtLearningTrip; }
        [JsonIgnore]
        public DateTime TimeStampAtLearninigTrip { get => _timeStampAtLearningTrip; }
        [JsonIgnore]
        public LearningTripType LearningTripType { get => _learningTripType; }

        #endregion

        #region Constructor
        [JsonConstructor]
        public DiagnosticsLearningTripItemModel(uint cycleValue, DateTime timeValue, LearningTripType learningTripType) : base(DiagnosticsDataType.LEARNING_TRIP)
        {
            _learningTripType = learningTripType;
            // Value-based items always use the NONE representation, so they carry no icon type.
            _diagnosticsDataRepresentationType = DiagnosticsDataRepresentationType.NONE;
            _timeStampAtLearningTrip = timeValue;
            _doorcyclesAtLearningTrip = cycleValue;
        }

        /// <summary>
        /// Text-based items keep the default trip type, a DateTime.MinValue timestamp and 0 cycles.
        /// Their display comes entirely from the given strings.
        /// </summary>
        public DiagnosticsLearningTripItemModel(string mainText, string discriptionText, DiagnosticsDataRepresentationType diagnosticsDataRepresentationType) : base(DiagnosticsDataType.LEARNING_TRIP)
        {
            Guard.NotEmpty(mainText, "Primary String could not be empty.");
            Guard.NotEmpty(discriptionText, "Secondary String could not be empty.");
            Guard.NotNull(diagnosticsDataRepresentationType, "Icon could not be empty.");

            _mainText = mainText;
            _discriptionText = discriptionText;
            _diagnosticsDataRepresentationType = diagnosticsDataRepresentationType;

        }

        #endregion

    }
}
