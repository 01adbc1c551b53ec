/*
 * Enums for the device class and engine type used in operator payloads. Both carry
 * JsonStringEnumConverter, so System.Text.Json writes member names such as "LBS_560S". That
 * converter does not read the Description texts; they matter only where code reads
 * DescriptionAttribute.
 */
using System.ComponentModel;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace AmplitudeLibrary.Api
{
    /// <summary>
    /// Values are explicit and sparse, e.g. 2817 is followed by 3072. A number that matches no
    /// member stays unnamed, and the converter writes it as a number.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum DeviceClassType
    {
        /// <summary>
        /// Zero is named, so a DeviceClassType property that is never set reads UNDEFINIERT.
        /// </summary>
        [Description("UNDEFINIERT")]
        UNDEFINIERT = 0,
        [Description("Steuerung 560")]
        STEUERUNG_560 = 2816,
        [Description("Steuerung 545")]
        STEUERUNG_545 = 2817,
        [Description("LBS 560S")]
        LBS_560S = 3072,
        [Description("LBS 560T")]
        LBS_560T = 3073,
        [Description("LBS 560HTLV")]
        LBS_560HTLV = 3074,
        [Description("LBS 560VF")]
        LBS_560VF = 3075,
        [Description("LBS 560VT")]
        LBS_560VT = 3076,
        [Description("ProMatic 4")]
        PROMATIC_4 = 8452,
        [Description("ProMatic 4 Akku")]
        PROMATIC_4_AKKU = 8453,
        [Description("SupraMatic 4")]
        SUPRAMATIC_4 = 8462,
        [Description("SilentDrive 2")]
        SILENTDRIVE_2 = 8463,
        [Description("Liftronic 2 Sectionaltor")]
        LIFTRONIC_2_SECTIONALTOR = 8464,
        [Description("Liftronic 2 Schwingtor")]
        LIFTRONIC_2_SCHWINGTOR = 8465,
        [Description("Liftronic 2 700")]
        LIFTRONIC_2_700 = 8466,
        [Description("Liftronic 2 800")]
        LIFTRONIC_2_800 = 8467,
        [Description("RollMatic 2")]
        ROLLMATIC_2 = 8473,
        [Description("RollMatic 2 Akku")]
        ROLLMATIC_2_AKKU = 8474,
    }


    /// <summary>
    /// Values run without gaps from 0 to 15, and zero is named UNDEFINIERT, unlike ProductType.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum EngineType
    {
        [Description("UNDEFINIERT")]
        UNDEFINIERT = 0,
        [Description("WA500")]
        WA500 = 1,
        [Description("WA500 FU")]
        WA500_FU = 2,
        [Description("ITO500 FU")]
        ITO500_FU = 3,
        [Description("WA500 FU-STA")]
        WA500_FU_STA = 4,
        [Description("DD")]
        DD = 5,
        [Description("DDS6")]
        DDS6 = 6,
        [Description("Liftronic")]
        LIFTRONIC_DC = 7,
        [Description("SupraMatic E")]
        SUPRAMATIC_E = 8,
        [Description("SupraMatic P")]
        SUPRAMATIC_P = 9,
        [Description("SupraMatic HT")]
        SUPRAMATIC_HT = 10,
        [Description("RollMatic Innen Roller")]
        ROLLMATIC_INNEN_ROLLER = 11,
        [Description("RollMatic Außen Roller")]
        ROLLMATIC_AUSSEN_ROLLER = 12,
        [Description("ProMatic")]
        PROMATIC_DC = 13,
        [Description("SilentDrive 2 7560")]
        SILENTDRIVE2_7560 = 14,
        [Description("SilentDrive 2 8560")]
        SILENTDRIVE2_8560 = 15,
    }
}
