/*
 * Whether something is Accessible, or which of four reasons blocks it: admin, device, OtkUsed or
 * Expired.
 */
namespace Torvitec.BleApp.Core.Models
{
    public enum AccessibilityState
    {
        Accessible,
        BlockedByAdmin,
        BlockedOnDevice,
        OtkUsed,
        Expired
    }
}
