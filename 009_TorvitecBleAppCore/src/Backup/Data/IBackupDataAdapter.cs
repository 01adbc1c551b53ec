/*
 * Contract for a part of the app data that writes itself into a DataRecord on backup and reads
 * itself back on restore, optionally reporting to a progress dialog.
 */
using Acr.UserDialogs;
using System.Threading.Tasks;

namespace Torvitec.BleApp.Core.Backup.Data
{
    public interface IBackupDataAdapter
    {
        Task BackupInto(DataRecord record, IProgressDialog dialog = null);

        Task RestoreFrom(DataRecord record, IProgressDialog dialog = null);
    }
}
