/*
 * Pairs a well-known link kind with its payload, and provides a list of link descriptors that can
 * be searched by identifier string or by kind. Both searches walk the list in order and return the
 * first match, or null when nothing matches.
 */
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Models.AppLinks;

public class AppLink : IAppLink
{
    public WellknownAppLinkKind Kind { get; }

    public IAppLinkPayload Payload { get; }

    public AppLink(WellknownAppLinkKind kind, IAppLinkPayload payload)
    {
        Guard.ValueExists(kind);
        Guard.NotNull(payload, nameof(payload));

        Kind = kind;
        Payload = payload;
    }

    public override string ToString()
    {
        return $"App Link of kind {Kind} with {Payload}";
    }
}

public class AppLinkInfoList : List<IAppLinkInfo>
{
    public IAppLinkInfo? ByKindIdentifier(string kindIdentifier)
    {
        for (int i = 0; i < Count; i++)
        {
            // When several entries share an identifier, the one earliest in the list wins.
            if (this[i].Identifiers.Contains(kindIdentifier))
            {
                return this[i];
            }
        }

        return null;
    }

    public IAppLinkInfo? ByKind(WellknownAppLinkKind kind)
    {
        for (int i = 0; i < Count; i++)
        {
            if (this[i].Kind == kind)
            {
                return this[i];
            }
        }

        return null;
    }
}
