/*
 * Decides at logout whether local data needs uploading, based on the remote backup state fetched
 * from the backup service. An indeterminate progress dialog covers only the fetch. The switch then
 * either reports the state as already settled (true), skips (false), or hands off to one of the
 * inherited backup routines and returns that routine's result. Any exception from the fetch or
 * from a backup step is swallowed and yields false.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.BleApp.Core.Services;

namespace Torvitec.BleApp.Core.Backup.UserInteraction
{
    public class BackupOnLogout : UserInteractiveBackup
    {
        #region Constructors
        public BackupOnLogout(
            IBackupService backupService,
            IUserDialogs userDialogs) : base(backupService, userDialogs)
        {

        }
        #endregion

        public override async Task<Boolean> Dispatch()
        {
            var progress = UserDialogs.Progress(new ProgressDialogConfig
            {
                Title = Strings.BackupVerifying,
                IsDeterministic = false
            });

            try
            {
                var remoteState = await BackupService.FetchRemoteBackupState()
                                                     .ConfigureAwait(false);
                // Closed before the switch so the spinner is not left open during the backup
                // steps; nulling it keeps the finally block from disposing it a second time.
                progress.Dispose();
                progress = null;

                switch (remoteState.State)
                {
                    // Skip
                    default:
                        return false;

                    // Overwrite?
                    case BackupState.Unknown:
                        return await Backup(true)
                            .ConfigureAwait(false);

                    case BackupState.Current:
                    case BackupState.RemoteOnly:
                        return true;

                    case BackupState.Archaic:
                    case BackupState.Absent:
                        return await Backup()
                            .ConfigureAwait(false);

                    case BackupState.DifferentDevice:
                        return await BackupOverwritingFromDifferentDevice(remoteState)
                            .ConfigureAwait(false);
                }

            }
            catch
            {
                // nothing to do, we'll just skip for now
                return false;
            }
            finally
            {
                progress?.Dispose();
            }
        }
    }
}
