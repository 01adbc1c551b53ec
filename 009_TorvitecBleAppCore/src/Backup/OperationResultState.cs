/*
 * Outcome of a backup or restore run: Updated is zero, followed by six other outcomes numbered 1
 * to 6 in the order listed.
 */
namespace Torvitec.BleApp.Core.Backup
{
    public enum OperationResultState
    {
        Updated = 0,
        SkippedCurrent,
        SkippedDifferentDevice,
        SkippedArchaic,
        SkippedNoData,
        Unavailable,
        RecordVersionMismatch,
    }
}
