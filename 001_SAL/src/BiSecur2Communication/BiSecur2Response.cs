/*
 * Holds one JSON answer from the device and renders it as labelled text. Enum fields are read from
 * their names. Numeric fields default to -1 so ToString can leave out values the JSON did not
 * supply.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UTIL.Extensions;

namespace SAL.BiSecur2Communication
{
    public class BiSecur2Response
    {
        [JsonProperty("Response"), JsonConverter(typeof(StringEnumConverter)),]
        [System.ComponentModel.Description("Antwort")]
        public ResponseType ResponseType { get; internal set; }

        [JsonProperty("Type"), JsonConverter(typeof(StringEnumConverter))]
        [System.ComponentModel.Description("Aktion")]
        public BiSecur2Action Action { get; internal set; }

        [JsonProperty("MemberNumber")]
        [System.ComponentModel.Description("Teilnehmer Nummer")]
        public int MemberNumber { get; internal set; }

        [JsonProperty("DeviceClass")]
        [System.ComponentModel.Description("Geräteklasse")]
        public int DeviceClass { get; internal set; }

        [JsonProperty("Data")]
        [System.ComponentModel.Description("Nutzdaten")]
        public string Data { get; internal set; }

        /// <summary>
        /// -1 marks MemberNumber and DeviceClass as absent; the deserializer overwrites them only
        /// for keys present in the JSON.
        /// </summary>
        public BiSecur2Response()
        {
            MemberNumber = -1;
            DeviceClass = -1;
            Data = string.Empty;
        }

        /// <summary>
        /// Each line is added only when its value is present. DeviceClass is printed in hex, so 10
        /// appears as 0xA, and a blank line follows the response type.
        /// </summary>
        public override string ToString()
        {
            string output = "";

            output += "Antwort: " + ResponseType.GetDescription() + Environment.NewLine + Environment.NewLine;
            output += "Aktion: " + Action.GetDescription() + Environment.NewLine;
            output += MemberNumber < 0 ? string.Empty : string.Format("Teilnehmer Nummer: {0}{1}", MemberNumber, Environment.NewLine);
            output += DeviceClass < 0 ? string.Empty : "Geräteklasse: " + string.Format("0x{0:X}", DeviceClass) + Environment.NewLine;
            output += string.IsNullOrEmpty(Data) ? string.Empty : "Nutzdaten: " + Data;

            return output;
        }
    }
}
