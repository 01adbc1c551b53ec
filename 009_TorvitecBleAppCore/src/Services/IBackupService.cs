/*
 * Coordinates backup and restore of the app data. It reports the local and remote backup state,
 * records a backup request, and runs a backup or a restore with an optional progress dialog and a
 * force flag. It also exposes the list of data adapters that write into or read from a DataRecord.
 * Other members check for multiple logins and turn a serialized backup string into a DataRecord.
 */
using System.Threading;
using System.Threading.Tasks;

using Acr.UserDialogs;

using Torvitec.BleApp.Core.Backup;
using Torvitec.BleApp.Core.Backup.Data;
using Torvitec.BleApp.Core.Messages;
using Torvitec.BleApp.Core.Models;

using System.Collections.Generic;

namespace Torvitec.BleApp.Core.Services;
public interface IBackupService
{
    Task RequestBackup();

    Task<ILocalBackupState> GetLocalBackupState(CancellationToken cancellationToken = default);

    Task<IRemoteBackupState> FetchRemoteBackupState(CancellationToken cancellationToken = default);

    Task<OperationResult> PerformBackup(IProgressDialog dialog = null, bool force = false, CancellationToken cancellationToken = default);

    Task<OperationResult> PerformRestore(IProgressDialog dialog = null, bool force = false, CancellationToken cancellationToken = default);

    IList<IBackupDataAdapter> DataAdapters { get; }

    Task CheckMultipleLogin(CancellationToken cancellationToken = default);

    Task<DataRecord> DeserializeBackupData(string serializedBackup);
}
