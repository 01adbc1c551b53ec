/*
 * A parsed app link, made of its well-known kind and the payload carried with it.
 */
namespace Torvitec.BleApp.Core.Models.AppLinks
{
    public interface IAppLink
    {
        WellknownAppLinkKind Kind { get; }

        IAppLinkPayload Payload { get; }
    }
}
