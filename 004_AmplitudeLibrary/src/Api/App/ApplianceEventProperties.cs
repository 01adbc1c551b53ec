/*
 * Payload for one Teached appliance with its access flags. SendTeachedAppAppliancesAsync turns
 * each list item into its own "Appliance" event and tracks the whole list in one call.
 */
using System.Text.Json.Serialization;

namespace AmplitudeLibrary.Api.App
{
    public class ApplianceEventProperties : EventProperties, IOperatorEventProperties
    {
        public string SerialNumber { get; set; }
        public ProductType Type { get; set; }
        public string DeviceClass { get; set; }
        public DeviceClassType DeviceClassType { get; set; }
        public bool HasAdminKey { get; set; }
        public string AccessLevel { get; set; }
        public bool HasSecondAdminKey { get; set; }
        public bool HasRootAccessKey { get; set; }

        public ApplianceEventProperties()
        {
        }
    }
}
