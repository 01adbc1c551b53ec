/*
 * Enumerates three maintenance hint kinds: disabled, door-cycle based and timestamp based.
 */
namespace Torvitec.BleApp.Core.Models
{
    public enum DiagnosticsDataHintType
    {
        MaintenanceDisabled,
        MaintenanceDoorCycles,
        MaintenanceTimeStamp
    }
}
