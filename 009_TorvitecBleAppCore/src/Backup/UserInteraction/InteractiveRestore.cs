/*
 * Brings local data in line with the remote backup when backup is being activated, choosing per
 * remote state between restoring, uploading, or warning the user first. A progress dialog covers
 * the state fetch and is closed and nulled before any alert, so the two dialogs never overlap. The
 * Unknown and Absent states show an alert before uploading. Any exception ends in a failure alert
 * carrying the exception's message, after which the method returns false.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.BleApp.Core.Extensions;
using Torvitec.BleApp.Core.Services;

namespace Torvitec.BleApp.Core.Backup.UserInteraction
{
    public class InteractiveRestore : UserInteractiveBackup
    {
        #region Constructors
        public InteractiveRestore(
            IBackupService backupService, 
            IUserDialogs userDialogs) : base(backupService, userDialogs)
        {
        }
        #endregion

        public override async Task<bool> Dispatch()
        {
            var progress = UserDialogs.Progress(new ProgressDialogConfig
            {
                Title = Strings.BackupActivating,
                IsDeterministic = false
            });

            try
            {
                var remoteState = await BackupService.FetchRemoteBackupState()
                                                     .ConfigureAwait(false);
                progress?.Dispose();
                progress = null;

                switch (remoteState.State)
                {
                    // Skip
                    default:
                        return false;

                    // Overwrite?
                    case BackupState.Unknown:
                        // The alert is awaited, so the upload starts only once the user has
                        // dismissed the warning.
                        await UserDialogs.AlertAsync(
                            Strings.BackupUnknownstatePossibledataloseMessage,
                            Strings.BackupUnknownstatePossibledataloseTitle)
                        .ConfigureAwait(false);

                        return await Backup(true)
                            .ConfigureAwait(false);

                    case BackupState.Current:
                    case BackupState.Archaic:
                    case BackupState.RemoteOnly:
                        // Current, Archaic and RemoteOnly all lead to the same restore call with
                        // false; this method does not distinguish between them.
                        return await Restore(false).ConfigureAwait(false);
                    case BackupState.DifferentDevice:
                        return await RestoreFromDifferentDevice(remoteState)
                            .ConfigureAwait(false);
                    case BackupState.Absent:
                        // Backup enabled, local state already known, upload
                        await UserDialogs.AlertAsync(
                            Strings.BackupInitMessage,
                            Strings.BackupInitTitle)
                        .ConfigureAwait(false);

                        await Backup()
                            .ConfigureAwait(false);

                        // Returns true whatever the upload's own result is, since the value
                        // returned by Backup is not inspected.
                        return true;
                }

            }
            catch (System.Exception e)
            {
                // dismiss dialog if not done
                progress?.Dispose();
                // The finally block disposes again, so setting null keeps that block from
                // disposing the same dialog twice.
                progress = null;

                // at least something went wrong while fetching remote state and uploading initial backup
                // notify user
                await UserDialogs.AlertAsync(
                    Strings.BackupRestoreFailedMessage + ": " + e.Message,
                    Strings.BackupRestoreFailedTitle)
                .ConfigureAwait(false);
            }
            finally
            {
                progress?.Dispose();
            }

            return false;
        }
    }
}
