/*
 * Maps IApplianceName and IChannelName to and from plain JSON strings. Writing emits the value's
 * ToString(), and reading wraps the token's string in an ApplianceName or ChannelName.
 */
using System;
using Newtonsoft.Json;
using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Core.Models;

namespace Torvitec.BleApp.Core.Converters
{
    public class JsonStringConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            if(objectType == typeof(IApplianceName) || objectType == typeof(IChannelName))
            {
                return true;
            }
            return false;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Any requested type other than IApplianceName falls through to ChannelName.
            // CanConvert limits this to IChannelName whenever the serializer consults it.
            if(objectType == typeof(IApplianceName))
            {
                return new ApplianceName((string)reader.Value);
            }else
            {
                return new ChannelName((string)reader.Value);
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }
    }
}
