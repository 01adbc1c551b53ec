/*
 * Supplies this app's JSON converter set by overriding the base builder's converter list:
 * string-based converters for the name, key, password and email models, plus converters for the
 * appliance and channel name interfaces.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Torvitec.App.Core.Extensions.Json;
using Torvitec.BleApp.Core.Converters;
using Torvitec.BleApp.Core.Models;

namespace Torvitec.BleApp.Core.Configurations
{
	public class TelnoTraJsonSettingsBuilder : JsonSettingsBuilder
    {
        /// <summary>
        /// Builds a new list on every read, so changes made to one returned list never reach the
        /// next caller.
        /// </summary>
        protected override IList<JsonConverter> Converters => new List<JsonConverter>
        {
            new NonemptyStringJsonConverter<ChannelName>(),
            new NonemptyStringJsonConverter<ApplianceName>(),
            new NonemptyStringJsonConverter<KeyName>(),
            new NonemptyStringJsonConverter<Password>(),
            new NonemptyStringJsonConverter<Email>(),
            new NonemptyStringJsonConverter<KeyName>(),
            new JsonChannelNameConverter(),
            new JsonApplianceNameConverter(),
        };
    }
}
