/*
 * Operator settings payload built from a JSON array of objects. SendOperatorSettingsAsync sends it
 * as one "OperatorSettings" event, together with the identity, engine type and software version
 * fields.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace AmplitudeLibrary.Api.DiagnosticData
{
    public class OperatorEventSettings : EventProperties, IOperatorEventProperties, IOperatorEngineEventProperties
    {
        public string SerialNumber { get; set; }
        public ProductType Type { get; set; }
        public string DeviceClass { get; set; }
        public DeviceClassType DeviceClassType { get; set; }
        public string SoftwareVersionControlUnit { get; set; }
        public string SoftwareVersionDisplay { get; set; }
        public EngineType EngineType { get; set; }

        private List<Dictionary<string, object>> _settings;
        public List<Dictionary<string, object>> Settings { get { return _settings; } }

        /// <summary>
        /// Null or empty json leaves Settings as an empty list. Otherwise each array element
        /// becomes a dictionary whose values System.Text.Json returns as JsonElement, and malformed
        /// JSON throws JsonException.
        /// </summary>
        public OperatorEventSettings(string json)
        {
            _settings = new();
            if (!string.IsNullOrEmpty(json))
            {
                _settings = JsonSerializer.Deserialize<List<Dictionary<string, object>>>(json,new JsonSerializerOptions
                {
                    DefaultIgnoreCondition = JsonIgnoreCondition.Never,
                });
            }
        }
    }
}
