/*
 * Wraps the backup service's backup and restore runs in progress dialogs, toasts and alerts, and
 * turns each operation result into a bool. Backup and Restore each open an indeterminate progress
 * dialog, call the service and branch on the result state. A different-device result leads to a
 * prompt for backup, or a one-button notice for restore, after which the operation runs again with
 * force set. Dispatch stays abstract, so derived classes choose which flow to run.
 */
using Acr.UserDialogs;

using Torvitec.BleApp.Core.Localization;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;
using System;
using System.Threading.Tasks;

namespace Torvitec.BleApp.Core.Backup.UserInteraction
{
    public abstract class UserInteractiveBackup : IDispatchable
    {
        public abstract Task<bool> Dispatch();

        protected Acr.UserDialogs.IUserDialogs UserDialogs { get; }
        protected Torvitec.BleApp.Core.Services.IBackupService BackupService { get; }

        protected UserInteractiveBackup(Torvitec.BleApp.Core.Services.IBackupService backupService, Acr.UserDialogs.IUserDialogs userDialogs)
        {
            Guard.NotNull(backupService, nameof(backupService));
            Guard.NotNull(userDialogs, nameof(userDialogs));

            UserDialogs = userDialogs;
            BackupService = backupService;
        }

        /// <summary>
        /// The alert shows the remote backup's creation time converted to local time, plus its
        /// device name. It has a single button, so once it is dismissed a forced restore always
        /// follows. Reading CreatedAt.Value assumes the origin carries a creation time.
        /// </summary>
        protected async Task<bool> RestoreFromDifferentDevice(IBackupOriginInfo state)
        {
            await UserDialogs.AlertAsync(T._("backup_restore_existing_differentdevice_message",
                                             state.CreatedAt.Value.ToLocalTime(), state.DeviceName),
                                         Strings.BackupRestoreExistingDifferentdeviceTitle,
                                         Strings.BackupRestoreExistingDifferentdeviceConfirm)
                      .ConfigureAwait(continueOnCapturedContext: false);
            return await Restore(force: true).ConfigureAwait(false);
        }
        /// <summary>
        /// ConfirmAsync returns true for the first button, "keep backup". That choice returns true
        /// without writing anything. Only the overwrite button reruns Backup with force set.
        /// </summary>
        protected async Task<bool> BackupOverwritingFromDifferentDevice(IBackupOriginInfo state)
        {
            var answer = await UserDialogs.ConfirmAsync(T._("backup_perform_overwrite_differentdevice_message",
                                                            state.CreatedAt.Value.ToLocalTime(), state.DeviceName),
                                                        Strings.BackupPerformOverwriteDifferentdeviceTitle,
                                                        Strings.BackupPerformOverwriteDifferentdeviceKeepbackup,
                                                        Strings.BackupPerformOverwriteDifferentdeviceOverwritebackup)
                      .ConfigureAwait(continueOnCapturedContext: false);

            if (answer)
                return true;

            return await Backup(force: true).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns true only after a successful or up-to-date backup, or with the outcome of the
        /// different-device overwrite prompt. Every other state, and any exception, ends in false.
        /// </summary>
        protected async Task<bool> Backup(bool force = false)
        {
            // Created before the try so that finally can dispose it. Every early-dispose path sets
            // it to null, so finally does not dispose the same dialog twice.
            IProgressDialog progress =
                UserDialogs.Progress(new ProgressDialogConfig
                {
                    Title = Strings.BackupPerformProgress,
                    IsDeterministic = false
                });

            try
            {
                var result = await BackupService.PerformBackup(progress, force :force)
                                    .ConfigureAwait(continueOnCapturedContext: false);
                // Any state not listed here falls out of the switch and returns false.
                switch (result.State)
                {
                    case OperationResultState.Updated:
                    case OperationResultState.SkippedCurrent:
                        UserDialogs.Toast(Strings.BackupPerformSuccessful);
                        return true;

                    // This dialog stays open while the nested prompt and the forced Backup run,
                    // and that Backup opens its own dialog. Finally disposes this one only after
                    // the nested call returns.
                    case OperationResultState.SkippedDifferentDevice:
                        return await BackupOverwritingFromDifferentDevice(result.RemoteOrigin)
                                        .ConfigureAwait(continueOnCapturedContext: false);

                    // Unavailable closes the dialog early but shows no alert, and the method
                    // returns false.
                    case OperationResultState.Unavailable:
                        progress?.Dispose(); progress = null;
                        break;

                    // Archaic and no-data results keep the dialog until finally and return false
                    // without any message.
                    case OperationResultState.SkippedArchaic:
                    case OperationResultState.SkippedNoData:
                        break;
                }
            }
            catch (Exception ex)
            {
                // The progress dialog is closed before the failure alert appears. The alert shows
                // the exception message after the localized text.
                progress?.Dispose(); progress = null;
                await UserDialogs.AlertAsync($"{Strings.BackupPerformFailedMessage}: {ex.Message}",
                                             Strings.BackupPerformFailedTitle)
                          .ConfigureAwait(continueOnCapturedContext: false);
            }
            finally { progress?.Dispose(); }

            // Reached by the non-returning cases, by unlisted states and after a caught exception.
            return false;
        }
        /// <summary>
        /// Mirrors Backup with three differences: SkippedNoData counts as success, the
        /// different-device case offers no choice, and archaic, unavailable and
        /// record-version-mismatch results each raise an alert before returning false.
        /// </summary>
        protected async Task<bool> Restore(bool force = false)
        {
            IProgressDialog progress =
                UserDialogs.Progress(new ProgressDialogConfig
                {
                    Title = Strings.BackupRestoreProgress,
                    IsDeterministic = false
                });

            try
            {
                var result = await BackupService.PerformRestore(progress, force: force)
                                    .ConfigureAwait(continueOnCapturedContext: false);
                // States not handled below fall through to return false without a message.
                switch (result.State)
                {
                    case OperationResultState.Updated:
                    case OperationResultState.SkippedCurrent:
                    case OperationResultState.SkippedNoData:
                        UserDialogs.Toast(Strings.BackupRestoreSuccessful);
                        return true;


                    // Leads to a forced restore after a notice. Unlike backup, there is no option
                    // to keep the local data.
                    case OperationResultState.SkippedDifferentDevice:
                        return await RestoreFromDifferentDevice(result.RemoteOrigin)
                                        .ConfigureAwait(continueOnCapturedContext: false);

                    // Archaic and unavailable results share one generic failure alert, shown after
                    // the dialog is closed.
                    case OperationResultState.SkippedArchaic:
                    case OperationResultState.Unavailable:
                        progress?.Dispose(); progress = null;
                        await UserDialogs.AlertAsync(Strings.BackupRestoreFailedMessage,
                                                     Strings.BackupRestoreFailedTitle)
                                  .ConfigureAwait(continueOnCapturedContext: false);
                        break;

                    // A record-version mismatch gets its own message, so it can be told apart from
                    // the generic restore failure.
                    case OperationResultState.RecordVersionMismatch:
                        progress?.Dispose(); progress = null;
                        await UserDialogs.AlertAsync(Strings.BackupRestoreFailedRecordversionmismatch,
                                                     Strings.BackupRestoreFailedTitle)
                                  .ConfigureAwait(continueOnCapturedContext: false);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Same pattern as in Backup: close the dialog, then alert with the exception
                // message, then return false below.
                progress?.Dispose(); progress = null;
                await UserDialogs.AlertAsync($"{Strings.BackupRestoreFailedMessage}: {ex.Message}",
                                             Strings.BackupRestoreFailedTitle)
                          .ConfigureAwait(continueOnCapturedContext: false);
            }
            finally { progress?.Dispose(); }

            return false;
        }

    }
}
