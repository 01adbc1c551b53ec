/*
 * Converts NonemptyString subtypes to and from JSON strings: Read passes the token's string to T's
 * single-string constructor by reflection, and Write emits the value's ToString.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Torvitec.BleApp.Core.Models;

public class NonemptyStringJsonConverter<T> : JsonConverter<T> where T : NonemptyString
{
    public override T? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        string? retrievedString = reader.GetString();
        return (T)Activator.CreateInstance(typeof(T), retrievedString)!;
    }

    public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.ToString());
    }
}
