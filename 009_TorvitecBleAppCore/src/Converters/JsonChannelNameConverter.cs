/*
 * Reads and writes an IChannelName as a bare JSON string, always producing the concrete
 * ChannelName on read.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Core.Models;

namespace Torvitec.BleApp.Core.Converters
{
    public class JsonChannelNameConverter : JsonConverter<IChannelName>
    {
        public override IChannelName Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // GetString throws unless the current token is a string or null.
            return new ChannelName(reader.GetString());
        }

        public override void Write(Utf8JsonWriter writer, IChannelName value, JsonSerializerOptions options)
        {
            // Writes the result of ToString, so a round trip keeps the name only if ToString
            // returns text the ChannelName constructor accepts.
            writer.WriteStringValue(value.ToString());
        }
    }
}
