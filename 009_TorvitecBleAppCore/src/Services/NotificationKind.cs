/*
 * The two notification kinds: error and push.
 */
namespace Torvitec.BleApp.Core.Services
{
    public enum NotificationKind
    {
        Error,
        Push
    }
}
