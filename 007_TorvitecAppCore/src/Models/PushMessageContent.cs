/*
 * Immutable title and content of a push message, bound to the JSON keys "title" and "content".
 */
using System.Text.Json.Serialization;

namespace Torvitec.App.Core.Models;

public record PushMessageContent([property: JsonPropertyName("title")] string Title, [property: JsonPropertyName("content")] string Content);
