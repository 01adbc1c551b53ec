/*
 * Describes the in-app message link kind, which is recognised by two identifiers and opened with
 * the in-app message detail view model. Its payload is a JSON message taken from a query parameter
 * of the full link, not from the path.
 */
using Torvitec.App.Core.ViewModels.InAppMessage;
using Torvitec.BleApp.Core.Services;
using System.Web;

namespace Torvitec.BleApp.Core.Models.AppLinks;

public class InAppMessageAppLinkInfo : BaseAppLinkInfo
{
    public InAppMessageAppLinkInfo() : base(
            WellknownAppLinkKind.InAppMessage,
            new HashSet<string> { "inappmessage", "sharedkey" },
            typeof(InAppMessageDetailViewModel)
        )
    {
    }

    public override IAppLinkPayload ParsePayload(ReadOnlySpan<char> path, Uri unparsedAppLink)
    {
        var queryStart = path.IndexOf('&');

        if (queryStart != -1)
        {
            path = path.Slice(0, queryStart);
        }

        var query = HttpUtility.ParseQueryString(unparsedAppLink.Query);
        // The parameter name is the enum member name of NotificationKind.Push. Its value is
        // expected to hold the serialized FirebaseMessage.
        var firebaseMessage = query.Get(NotificationKind.Push.ToString());

        return FirebaseMessage.FromJsonString(firebaseMessage);
    }

    public override void FormatPayload(IAppLinkPayload payload, UriBuilder uriBuilder)
    {
        // Nothing to format here
    }
}
