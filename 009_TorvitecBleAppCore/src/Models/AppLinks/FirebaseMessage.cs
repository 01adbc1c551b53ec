/*
 * Carries a message title and content hash as an app-link payload, which is read from JSON and
 * written back to JSON with System.Text.Json.
 */
using System.Text.Json;

namespace Torvitec.BleApp.Core.Models.AppLinks;

public class FirebaseMessage : IAppLinkPayload
{
    public static FirebaseMessage? FromJsonString(string json)
    {
        // This returns null when the JSON text is the literal null.
        return JsonSerializer.Deserialize<FirebaseMessage>(json);
    }

    public string Title { get; }
    public string ContentHash { get; }


    public FirebaseMessage(string title, string contentHash)
    {
        Title = title;
        ContentHash = contentHash;
    }

    public override string ToString()
    {
        return JsonSerializer.Serialize(this);
    }
}
