/*
 * Origin details of the remote backup together with its BackupState.
 */
using Torvitec.BleApp.Core.Backup;

namespace Torvitec.BleApp.Core.Models
{
    public interface IRemoteBackupState : IBackupOriginInfo
    {
        BackupState State { get; }
    }
}
