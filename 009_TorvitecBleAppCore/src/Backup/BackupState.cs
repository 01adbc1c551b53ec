/*
 * Lists the six states a backup can be in, with Unknown as zero and so as the default value.
 */
namespace Torvitec.BleApp.Core.Backup
{
    public enum BackupState
    {
        Unknown = 0,
        Current = 1,
        Archaic = 2,
        RemoteOnly = 3,
        DifferentDevice = 4,
        Absent = 5,
    }
}
