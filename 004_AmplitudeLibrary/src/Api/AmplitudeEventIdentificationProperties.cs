/*
 * Holds the product enum and the two interfaces that operator payloads implement for identity and
 * engine type. ProductType starts at 1, so its default value 0 has no name. Its numbers differ
 * from DeviceClassType's: STEUERUNG_560 is 1 here but 2816 there.
 */
using System.Text.Json.Serialization;

namespace AmplitudeLibrary.Api
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum ProductType
    {
        STEUERUNG_560 = 1,
        STEUERUNG_545,
        LBS_560,
        PROMATIC_4,
        SUPRAMATIC_4,
        SILENTDRIVE_2,
        LIFTRONIC_2,
        ROLLMATIC_2,
        WELTARIO_BLE
    }

    public interface IOperatorEventProperties
    {
        string SerialNumber { get; set; }
        ProductType Type { get; set; }
        string DeviceClass { get; set; }
        DeviceClassType DeviceClassType { get; set; }
    }

    public interface IOperatorEngineEventProperties
    {
        EngineType EngineType { get; set; }
    }
}
