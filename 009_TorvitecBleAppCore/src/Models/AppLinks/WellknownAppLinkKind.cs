/*
 * Kinds of app link, valued 0 to 2, so an unset value reads as SharedKey.
 */
namespace Torvitec.BleApp.Core.Models.AppLinks
{
    public enum WellknownAppLinkKind
    {
        SharedKey = 0,
        ExecuteChannel,
        InAppMessage,
    }
}
