/*
 * Gives the app one way to build System.Text.Json options and to deserialize strings and HTTP
 * response bodies. Build starts from case-insensitive property names and adds whatever the
 * Converters property returns, so a subclass that overrides Converters extends every set of
 * options it builds. The extension methods pass their options straight to JsonSerializer.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace Torvitec.App.Core.Extensions.Json
{
    /// <summary>
    /// Builds the System.Text.Json options of the app: property names read case-insensitively,
    /// with the converters a subclass adds.
    /// </summary>
    public class JsonSettingsBuilder
    {
        /// <summary>
        /// Builds a new list on each read, and the base class adds no converters, so Build here
        /// yields only the case-insensitive setting.
        /// </summary>
        protected virtual IList<JsonConverter> Converters => new List<JsonConverter>();

        public JsonSerializerOptions Build()
        {
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            foreach (var converter in Converters)
            {
                options.Converters.Add(converter);
            }

            return options;
        }
    }

    public static class JsonExtensions
    {
        public static string SerializeJson<T>(this T value, JsonSerializerOptions options = null) => JsonSerializer.Serialize(value, options);

        public static T DeserializeJson<T>(this string json, JsonSerializerOptions options = null) => JsonSerializer.Deserialize<T>(json, options);
    }
}

namespace Torvitec.App.Core.Extensions.System.Net.Http
{
    public static class HttpResponseMessageExtensions
    {
        /// <summary>
        /// Reads the body of a response as JSON.
        /// </summary>
        public static async Task<T> DeserializeJson<T>(this HttpResponseMessage response, JsonSerializerOptions options = null)
        {
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            // With no options given, this falls back to the same case-insensitive setting as Build
            // but without converters, so "Code" and "code" both bind to the same property.
            return JsonSerializer.Deserialize<T>(content, options ?? new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }
    }
}
