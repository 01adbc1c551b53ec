/*
 * Payload for one operator error that pairs the MainError and SubError codes with a description,
 * software versions and a timestamp. SendOperatorErrorEventsAsync turns each list item into an
 * "OperatorError" event and tracks the list in one call.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace AmplitudeLibrary.Api.DiagnosticData
{
    public class OperatorErrorEventProperties : EventProperties, IOperatorEventProperties, IOperatorEngineEventProperties
    {
        public string SerialNumber { get; set; }
        public ProductType Type { get; set; }
        public string DeviceClass { get; set; }
        public DeviceClassType DeviceClassType { get; set; }
        public int MainError { get; set; }
        public int SubError { get; set; }
        public string ErrorDescription { get; set; }
        public string SoftwareVersionControlUnit { get; set; }
        public string SoftwareVersionDisplay { get; set; }
        public DateTime TimeStamp { get; set; }
        public EngineType EngineType { get; set; }

        public OperatorErrorEventProperties()
        {
        }
    }
}
